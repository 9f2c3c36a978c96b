/*
 * Builds the GameSparks log-event request for the BUILDING_MOVE event. Set_ID, Set_X and Set_Y
 * each add a numeric attribute and return the same request, so the calls chain before sending. The
 * reply is read as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_BUILDING_MOVE : GSTypedRequest<LogEventRequest_BUILDING_MOVE, LogEventResponse>
	{
		public LogEventRequest_BUILDING_MOVE() : base("LogEventRequest")
		{
			request.AddString("eventKey", "BUILDING_MOVE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		public LogEventRequest_BUILDING_MOVE Set_ID( long value )
		{
			request.AddNumber("ID", value );
			return this;
		}

		public LogEventRequest_BUILDING_MOVE Set_X( long value )
		{
			request.AddNumber("X", value );
			return this;
		}

		public LogEventRequest_BUILDING_MOVE Set_Y( long value )
		{
			request.AddNumber("Y", value );
			return this;
		}

	}
}
