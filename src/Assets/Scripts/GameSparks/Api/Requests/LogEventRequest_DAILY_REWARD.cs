/*
 * Builds requests that log DAILY_REWARD with no attributes, either as a plain log event or, in the
 * second class, tied to a challenge by its instance id.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_DAILY_REWARD : GSTypedRequest<LogEventRequest_DAILY_REWARD, LogEventResponse>
	{
		public LogEventRequest_DAILY_REWARD() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "DAILY_REWARD");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	}
	
	/// <summary>
	/// Differs from the plain class only in the base request type name, the
	/// LogChallengeEventResponse it builds and the challengeInstanceId setter.
	/// </summary>
	public class LogChallengeEventRequest_DAILY_REWARD : GSTypedRequest<LogChallengeEventRequest_DAILY_REWARD, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_DAILY_REWARD() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "DAILY_REWARD");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_DAILY_REWARD SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	}
}
