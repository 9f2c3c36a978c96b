/*
 * Builds a LogChallengeEventRequest whose eventKey is fixed to SPELLS_UPGRADE_INSTANT. Its only
 * caller-set field is the challenge instance id; SetChallengeInstanceId returns this for chaining,
 * and replies are wrapped as LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_SPELLS_UPGRADE_INSTANT : GSTypedRequest<LogChallengeEventRequest_SPELLS_UPGRADE_INSTANT, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_SPELLS_UPGRADE_INSTANT() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "SPELLS_UPGRADE_INSTANT");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			// The cast throws InvalidCastException if the reply is not a GSData.
			return new LogChallengeEventResponse((GSData) response);
		}
		
		public LogChallengeEventRequest_SPELLS_UPGRADE_INSTANT SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

	}
}
