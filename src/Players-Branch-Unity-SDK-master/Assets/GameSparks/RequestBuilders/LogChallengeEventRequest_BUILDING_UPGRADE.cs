/*
 * Assembles a LogChallengeEventRequest for BUILDING_UPGRADE with a challenge instance id and two
 * numbers, ID and PREMIUM, each added by its own chained setter that returns this.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_BUILDING_UPGRADE : GSTypedRequest<LogChallengeEventRequest_BUILDING_UPGRADE, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_BUILDING_UPGRADE() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "BUILDING_UPGRADE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_BUILDING_UPGRADE SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		public LogChallengeEventRequest_BUILDING_UPGRADE Set_ID( long value )
		{
			request.AddNumber("ID", value);
			return this;
		}
		/// <summary>
		/// PREMIUM is sent as a long like ID; a setter that is never called leaves its key out of
		/// the request data entirely.
		/// </summary>
		public LogChallengeEventRequest_BUILDING_UPGRADE Set_PREMIUM( long value )
		{
			request.AddNumber("PREMIUM", value);
			return this;
		}
	}
}
