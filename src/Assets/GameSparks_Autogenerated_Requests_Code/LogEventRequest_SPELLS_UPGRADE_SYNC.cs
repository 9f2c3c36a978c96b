/*
 * Builds a LogEventRequest whose eventKey is fixed to SPELLS_UPGRADE_SYNC and that has no
 * caller-set fields. Each reply is cast to GSData and wrapped as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_SPELLS_UPGRADE_SYNC : GSTypedRequest<LogEventRequest_SPELLS_UPGRADE_SYNC, LogEventResponse>
	{
		public LogEventRequest_SPELLS_UPGRADE_SYNC() : base("LogEventRequest")
		{
			request.AddString("eventKey", "SPELLS_UPGRADE_SYNC");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}
	}
}
