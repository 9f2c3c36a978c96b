/*
 * Builds two requests that log the COLLECT_ALL_RESOURCES event with no extra attributes: one as a
 * plain log event, one against a challenge. Each constructor writes the eventKey into the
 * inherited request data, and BuildResponse wraps the returned GSObject in the matching typed
 * response.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_COLLECT_ALL_RESOURCES : GSTypedRequest<LogEventRequest_COLLECT_ALL_RESOURCES, LogEventResponse>
	{
		public LogEventRequest_COLLECT_ALL_RESOURCES() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "COLLECT_ALL_RESOURCES");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	}
	
	public class LogChallengeEventRequest_COLLECT_ALL_RESOURCES : GSTypedRequest<LogChallengeEventRequest_COLLECT_ALL_RESOURCES, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_COLLECT_ALL_RESOURCES() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "COLLECT_ALL_RESOURCES");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		/// <summary>
		/// Adds challengeInstanceId to the payload and returns this so calls can be chained before
		/// sending.
		/// </summary>
		public LogChallengeEventRequest_COLLECT_ALL_RESOURCES SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	}
}
