/*
 * Builds requests that log DEV_FILL_ALL_GENERATORS with no attributes. The plain class needs only
 * construction, while the challenge class also takes a challenge instance id. Each class's
 * BuildResponse casts the reply to GSData and wraps it in its typed response.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_DEV_FILL_ALL_GENERATORS : GSTypedRequest<LogEventRequest_DEV_FILL_ALL_GENERATORS, LogEventResponse>
	{
		public LogEventRequest_DEV_FILL_ALL_GENERATORS() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "DEV_FILL_ALL_GENERATORS");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	}
	
	public class LogChallengeEventRequest_DEV_FILL_ALL_GENERATORS : GSTypedRequest<LogChallengeEventRequest_DEV_FILL_ALL_GENERATORS, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_DEV_FILL_ALL_GENERATORS() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "DEV_FILL_ALL_GENERATORS");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		/// <summary>
		/// Writes challengeInstanceId into the same request data that already holds eventKey and
		/// returns this for chaining.
		/// </summary>
		public LogChallengeEventRequest_DEV_FILL_ALL_GENERATORS SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	}
}
