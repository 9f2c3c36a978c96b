/*
 * Assembles a LogChallengeEventRequest for BUY_RESOURCE_PACK carrying a challenge instance id and
 * a PackID number, each added by a setter that returns this for chaining.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_BUY_RESOURCE_PACK : GSTypedRequest<LogChallengeEventRequest_BUY_RESOURCE_PACK, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_BUY_RESOURCE_PACK() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "BUY_RESOURCE_PACK");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_BUY_RESOURCE_PACK SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		public LogChallengeEventRequest_BUY_RESOURCE_PACK Set_PackID( long value )
		{
			// PackID is sent as a long; the BUY_SHIELD builders use the same key name.
			request.AddNumber("PackID", value);
			return this;
		}
	}
}
