/*
 * Assembles a LogChallengeEventRequest for BUILDING_UPGRADE_CANCEL holding a challenge instance id
 * and a numeric ID, and turns the reply into a LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_BUILDING_UPGRADE_CANCEL : GSTypedRequest<LogChallengeEventRequest_BUILDING_UPGRADE_CANCEL, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_BUILDING_UPGRADE_CANCEL() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "BUILDING_UPGRADE_CANCEL");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_BUILDING_UPGRADE_CANCEL SetChallengeInstanceId(string challengeInstanceId)
		{
			// Only this setter adds challengeInstanceId; without it the request carries just the
			// event key and any ID that was set.
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		public LogChallengeEventRequest_BUILDING_UPGRADE_CANCEL Set_ID( long value )
		{
			request.AddNumber("ID", value);
			return this;
		}
	}
}
