/*
 * Assembles a LogChallengeEventRequest for BUY_HERO_SLOT. Beyond the fixed event key it carries
 * only an optional challenge instance id, and the reply is wrapped as a LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_BUY_HERO_SLOT : GSTypedRequest<LogChallengeEventRequest_BUY_HERO_SLOT, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_BUY_HERO_SLOT() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "BUY_HERO_SLOT");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_BUY_HERO_SLOT SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	}
}
