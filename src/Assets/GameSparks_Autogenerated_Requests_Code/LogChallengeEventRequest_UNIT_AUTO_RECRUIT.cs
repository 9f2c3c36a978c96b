/*
 * Builds a LogChallengeEventRequest whose eventKey is fixed to UNIT_AUTO_RECRUIT. It holds the
 * challenge instance id, a TYPE string and a numeric ID, and each setter appends one field and
 * returns the same instance so calls chain.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_UNIT_AUTO_RECRUIT : GSTypedRequest<LogChallengeEventRequest_UNIT_AUTO_RECRUIT, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_UNIT_AUTO_RECRUIT() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "UNIT_AUTO_RECRUIT");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData) response);
		}
		
		public LogChallengeEventRequest_UNIT_AUTO_RECRUIT SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_UNIT_AUTO_RECRUIT Set_TYPE( string value )
		{
			request.AddString("TYPE", value );
			return this;
		}

		public LogChallengeEventRequest_UNIT_AUTO_RECRUIT Set_ID( long value )
		{
			// ID is a single number here, while the UNIT_DEATH and UNIT_DESTROY challenge events
			// send ID as a nested object.
			request.AddNumber("ID", value );
			return this;
		}

	}
}
