/*
 * Assembles a LogChallengeEventRequest for BUY_SHIELD with a challenge instance id and a PackID
 * number; only the eventKey string tells it apart from the BUY_RESOURCE_PACK builder.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_BUY_SHIELD : GSTypedRequest<LogChallengeEventRequest_BUY_SHIELD, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_BUY_SHIELD() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "BUY_SHIELD");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			// Wraps the raw reply as the typed challenge-event response through a cast to GSData.
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_BUY_SHIELD SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		public LogChallengeEventRequest_BUY_SHIELD Set_PackID( long value )
		{
			request.AddNumber("PackID", value);
			return this;
		}
	}
}
