/*
 * Assembles a LogChallengeEventRequest for COLLECT_ACHI with a challenge instance id and a numeric
 * ID; each setter adds one key and returns this.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_COLLECT_ACHI : GSTypedRequest<LogChallengeEventRequest_COLLECT_ACHI, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_COLLECT_ACHI() : base("LogChallengeEventRequest")
		{
			// No setter in this class writes eventKey, so it stays COLLECT_ACHI whatever else is
			// set.
			request.AddString("eventKey", "COLLECT_ACHI");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_COLLECT_ACHI SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		public LogChallengeEventRequest_COLLECT_ACHI Set_ID( long value )
		{
			request.AddNumber("ID", value);
			return this;
		}
	}
}
