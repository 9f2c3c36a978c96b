/*
 * Builds a plain request that logs DEV_UBER_RESET with no attributes; the constructor sets
 * eventKey and BuildResponse wraps the reply as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_DEV_UBER_RESET : GSTypedRequest<LogEventRequest_DEV_UBER_RESET, LogEventResponse>
	{
		public LogEventRequest_DEV_UBER_RESET() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "DEV_UBER_RESET");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	}
}
