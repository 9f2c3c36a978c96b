/*
 * Builds a LogChallengeEventRequest whose eventKey is fixed to PULL_PATTERNS.
 * SetChallengeInstanceId and Set_SKIP each add one field and return this, so calls can be chained
 * before the request is sent.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_PULL_PATTERNS : GSTypedRequest<LogChallengeEventRequest_PULL_PATTERNS, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_PULL_PATTERNS() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "PULL_PATTERNS");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			// A reply that is not a GSData makes this cast throw InvalidCastException.
			return new LogChallengeEventResponse((GSData) response);
		}
		
		public LogChallengeEventRequest_PULL_PATTERNS SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_PULL_PATTERNS Set_SKIP( long value )
		{
			request.AddNumber("SKIP", value );
			return this;
		}

	}
}
