/*
 * Builds a plain request that logs DEV_RES_BOSS with no attributes; there is no challenge form,
 * and BuildResponse wraps the reply as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_DEV_RES_BOSS : GSTypedRequest<LogEventRequest_DEV_RES_BOSS, LogEventResponse>
	{
		public LogEventRequest_DEV_RES_BOSS() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "DEV_RES_BOSS");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	}
}
