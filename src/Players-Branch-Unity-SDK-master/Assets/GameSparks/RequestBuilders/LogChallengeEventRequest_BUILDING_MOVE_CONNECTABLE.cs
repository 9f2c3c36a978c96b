/*
 * Assembles a LogChallengeEventRequest for BUILDING_MOVE_CONNECTABLE, with chained setters for the
 * challenge instance and a POSITIONS value, and wraps the reply as a LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_BUILDING_MOVE_CONNECTABLE : GSTypedRequest<LogChallengeEventRequest_BUILDING_MOVE_CONNECTABLE, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_BUILDING_MOVE_CONNECTABLE() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "BUILDING_MOVE_CONNECTABLE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_BUILDING_MOVE_CONNECTABLE SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		public LogChallengeEventRequest_BUILDING_MOVE_CONNECTABLE Set_POSITIONS( GSData value )
		{
			// POSITIONS is sent here as one nested object, not as the list of objects the
			// LogEventRequest builder sends under the same key.
			request.AddObject("POSITIONS", value);
			return this;
		}
	}
}
