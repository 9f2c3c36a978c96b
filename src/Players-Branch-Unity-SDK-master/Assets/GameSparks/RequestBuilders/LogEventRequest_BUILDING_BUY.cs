/*
 * Builds the GameSparks log-event request for the BUILDING_BUY event. Each setter adds one
 * attribute to the request data (TYPE as text; X, Y and PREMIUM as numbers) and returns the same
 * request, so the calls chain before sending. The reply is read as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_BUILDING_BUY : GSTypedRequest<LogEventRequest_BUILDING_BUY, LogEventResponse>
	{
		public LogEventRequest_BUILDING_BUY() : base("LogEventRequest")
		{
			request.AddString("eventKey", "BUILDING_BUY");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		public LogEventRequest_BUILDING_BUY Set_TYPE( string value )
		{
			request.AddString("TYPE", value );
			return this;
		}

		public LogEventRequest_BUILDING_BUY Set_X( long value )
		{
			request.AddNumber("X", value );
			return this;
		}

		public LogEventRequest_BUILDING_BUY Set_Y( long value )
		{
			request.AddNumber("Y", value );
			return this;
		}

		public LogEventRequest_BUILDING_BUY Set_PREMIUM( long value )
		{
			request.AddNumber("PREMIUM", value );
			return this;
		}

	}
}
