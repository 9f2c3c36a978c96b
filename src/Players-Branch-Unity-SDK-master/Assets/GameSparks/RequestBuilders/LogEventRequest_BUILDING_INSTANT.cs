/*
 * Builds the GameSparks log-event request for the BUILDING_INSTANT event with one numeric ID.
 * Set_ID returns the same request so it chains into sending, and the reply is read as a
 * LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_BUILDING_INSTANT : GSTypedRequest<LogEventRequest_BUILDING_INSTANT, LogEventResponse>
	{
		public LogEventRequest_BUILDING_INSTANT() : base("LogEventRequest")
		{
			request.AddString("eventKey", "BUILDING_INSTANT");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		public LogEventRequest_BUILDING_INSTANT Set_ID( long value )
		{
			request.AddNumber("ID", value );
			return this;
		}

	}
}
