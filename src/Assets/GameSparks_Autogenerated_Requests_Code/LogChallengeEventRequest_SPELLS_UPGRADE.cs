/*
 * Builds a LogChallengeEventRequest whose eventKey is fixed to SPELLS_UPGRADE. It carries the
 * challenge instance id, a TYPE string and a numeric PREMIUM; setters chain by returning this, and
 * BuildResponse wraps replies as LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_SPELLS_UPGRADE : GSTypedRequest<LogChallengeEventRequest_SPELLS_UPGRADE, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_SPELLS_UPGRADE() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "SPELLS_UPGRADE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData) response);
		}
		
		public LogChallengeEventRequest_SPELLS_UPGRADE SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_SPELLS_UPGRADE Set_TYPE( string value )
		{
			request.AddString("TYPE", value );
			return this;
		}

		public LogChallengeEventRequest_SPELLS_UPGRADE Set_PREMIUM( long value )
		{
			// The long is added with AddNumber, so PREMIUM travels as a number, not as the string
			// used by the SPELLS_BUY challenge event.
			request.AddNumber("PREMIUM", value );
			return this;
		}

	}
}
