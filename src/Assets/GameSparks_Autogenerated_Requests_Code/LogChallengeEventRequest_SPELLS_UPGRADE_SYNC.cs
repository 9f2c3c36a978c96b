/*
 * Builds a LogChallengeEventRequest whose eventKey is fixed to SPELLS_UPGRADE_SYNC. Apart from
 * that fixed key, the challenge instance id is the only field a caller can set.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_SPELLS_UPGRADE_SYNC : GSTypedRequest<LogChallengeEventRequest_SPELLS_UPGRADE_SYNC, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_SPELLS_UPGRADE_SYNC() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "SPELLS_UPGRADE_SYNC");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			// Replies arrive as GSObject and are narrowed to GSData; any other type makes the cast
			// throw.
			return new LogChallengeEventResponse((GSData) response);
		}
		
		public LogChallengeEventRequest_SPELLS_UPGRADE_SYNC SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

	}
}
