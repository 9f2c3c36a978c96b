/*
 * Assembles a plain LogEventRequest, with no challenge instance, for BUILDING_MOVE_CONNECTABLE,
 * and wraps the reply as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_BUILDING_MOVE_CONNECTABLE : GSTypedRequest<LogEventRequest_BUILDING_MOVE_CONNECTABLE, LogEventResponse>
	{
		public LogEventRequest_BUILDING_MOVE_CONNECTABLE() : base("LogEventRequest")
		{
			request.AddString("eventKey", "BUILDING_MOVE_CONNECTABLE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		public LogEventRequest_BUILDING_MOVE_CONNECTABLE Set_POSITIONS( System.Collections.Generic.List<GSData> value )
		{
			// POSITIONS goes out as a list of GSData objects, not the single object the challenge
			// variant sends.
			request.AddObjectList("POSITIONS", value);
			return this;
		}
	}
}
