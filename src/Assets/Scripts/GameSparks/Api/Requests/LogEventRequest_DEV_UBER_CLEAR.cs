/*
 * Builds a plain request that logs DEV_UBER_CLEAR with no attributes; the constructor sets
 * eventKey and BuildResponse wraps the reply as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_DEV_UBER_CLEAR : GSTypedRequest<LogEventRequest_DEV_UBER_CLEAR, LogEventResponse>
	{
		public LogEventRequest_DEV_UBER_CLEAR() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "DEV_UBER_CLEAR");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	}
}
