/*
 * Assembles a plain LogEventRequest for BUILDING_UPGRADE_CONNECTABLE with an ID list and a PREMIUM
 * number, each added by a chained setter.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_BUILDING_UPGRADE_CONNECTABLE : GSTypedRequest<LogEventRequest_BUILDING_UPGRADE_CONNECTABLE, LogEventResponse>
	{
		public LogEventRequest_BUILDING_UPGRADE_CONNECTABLE() : base("LogEventRequest")
		{
			request.AddString("eventKey", "BUILDING_UPGRADE_CONNECTABLE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		public LogEventRequest_BUILDING_UPGRADE_CONNECTABLE Set_ID( System.Collections.Generic.List<int> value )
		{
			// ID is sent here as a number list, while the challenge variant sends a GSData object
			// under the same key.
			request.AddNumberList("ID", value);
			return this;
		}
		public LogEventRequest_BUILDING_UPGRADE_CONNECTABLE Set_PREMIUM( long value )
		{
			request.AddNumber("PREMIUM", value);
			return this;
		}
	}
}
