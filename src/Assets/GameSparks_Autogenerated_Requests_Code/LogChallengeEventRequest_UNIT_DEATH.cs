/*
 * Builds a LogChallengeEventRequest whose eventKey is fixed to UNIT_DEATH. It carries the
 * challenge instance id and two nested objects, ID and GUILD_ID, each set by a chaining setter,
 * and replies become LogChallengeEventResponse objects.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_UNIT_DEATH : GSTypedRequest<LogChallengeEventRequest_UNIT_DEATH, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_UNIT_DEATH() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "UNIT_DEATH");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData) response);
		}
		
		public LogChallengeEventRequest_UNIT_DEATH SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_UNIT_DEATH Set_ID( GSData value )
		{
			// ID is added as a GSData object, so whatever structure the caller puts in it is sent
			// as one nested value.
			request.AddObject("ID", value );
			return this;
		}

		public LogChallengeEventRequest_UNIT_DEATH Set_GUILD_ID( GSData value )
		{
			request.AddObject("GUILD_ID", value );
			return this;
		}

	}
}
