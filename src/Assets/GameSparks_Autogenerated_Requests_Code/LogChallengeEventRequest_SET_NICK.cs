/*
 * Builds a LogChallengeEventRequest whose eventKey is fixed to SET_NICK. It carries the challenge
 * instance id and a Nick string; both setters return this for chaining, and replies become
 * LogChallengeEventResponse objects.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_SET_NICK : GSTypedRequest<LogChallengeEventRequest_SET_NICK, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_SET_NICK() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "SET_NICK");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData) response);
		}
		
		public LogChallengeEventRequest_SET_NICK SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_SET_NICK Set_Nick( string value )
		{
			// The field key is the mixed-case Nick, unlike the upper-case custom keys used by the
			// other events.
			request.AddString("Nick", value );
			return this;
		}

	}
}
