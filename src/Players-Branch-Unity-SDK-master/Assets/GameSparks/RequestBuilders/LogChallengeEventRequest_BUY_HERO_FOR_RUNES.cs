/*
 * Assembles a LogChallengeEventRequest for BUY_HERO_FOR_RUNES with a challenge instance id and an
 * AMMOUNT number, each added by a chained setter.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_BUY_HERO_FOR_RUNES : GSTypedRequest<LogChallengeEventRequest_BUY_HERO_FOR_RUNES, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_BUY_HERO_FOR_RUNES() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "BUY_HERO_FOR_RUNES");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_BUY_HERO_FOR_RUNES SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		public LogChallengeEventRequest_BUY_HERO_FOR_RUNES Set_AMMOUNT( long value )
		{
			// The key is written exactly as AMMOUNT. The LogEventRequest builder for this event
			// also offers a ROLL string, which this builder has no setter for.
			request.AddNumber("AMMOUNT", value);
			return this;
		}
	}
}
