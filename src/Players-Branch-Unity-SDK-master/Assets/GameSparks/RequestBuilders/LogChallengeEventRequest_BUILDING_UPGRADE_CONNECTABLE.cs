/*
 * Assembles a LogChallengeEventRequest for BUILDING_UPGRADE_CONNECTABLE; the challenge instance
 * id, an ID object and a PREMIUM number are each added by a chained setter returning this.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_BUILDING_UPGRADE_CONNECTABLE : GSTypedRequest<LogChallengeEventRequest_BUILDING_UPGRADE_CONNECTABLE, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_BUILDING_UPGRADE_CONNECTABLE() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "BUILDING_UPGRADE_CONNECTABLE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_BUILDING_UPGRADE_CONNECTABLE SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		public LogChallengeEventRequest_BUILDING_UPGRADE_CONNECTABLE Set_ID( GSData value )
		{
			// Unlike the other ID setters, this one adds a nested GSData object under ID, not a
			// number; the LogEventRequest builder for this event key sends a list of ints instead.
			request.AddObject("ID", value);
			return this;
		}
		public LogChallengeEventRequest_BUILDING_UPGRADE_CONNECTABLE Set_PREMIUM( long value )
		{
			request.AddNumber("PREMIUM", value);
			return this;
		}
	}
}
