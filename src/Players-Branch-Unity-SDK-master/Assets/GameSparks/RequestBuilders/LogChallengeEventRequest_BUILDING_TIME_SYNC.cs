/*
 * Assembles a LogChallengeEventRequest for BUILDING_TIME_SYNC carrying a challenge instance id and
 * a numeric ID; each setter adds one key and returns this for chaining.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_BUILDING_TIME_SYNC : GSTypedRequest<LogChallengeEventRequest_BUILDING_TIME_SYNC, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_BUILDING_TIME_SYNC() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "BUILDING_TIME_SYNC");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			// The raw reply is cast to GSData so it can be wrapped as the typed challenge-event
			// response.
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_BUILDING_TIME_SYNC SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		public LogChallengeEventRequest_BUILDING_TIME_SYNC Set_ID( long value )
		{
			request.AddNumber("ID", value);
			return this;
		}
	}
}
