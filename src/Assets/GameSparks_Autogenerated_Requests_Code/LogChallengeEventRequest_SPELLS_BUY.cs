/*
 * Builds a LogChallengeEventRequest whose eventKey is fixed to SPELLS_BUY. It carries the
 * challenge instance id plus TYPE and PREMIUM, both as strings, and every setter adds one field
 * and returns this so calls chain.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_SPELLS_BUY : GSTypedRequest<LogChallengeEventRequest_SPELLS_BUY, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_SPELLS_BUY() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "SPELLS_BUY");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData) response);
		}
		
		public LogChallengeEventRequest_SPELLS_BUY SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_SPELLS_BUY Set_TYPE( string value )
		{
			request.AddString("TYPE", value );
			return this;
		}

		public LogChallengeEventRequest_SPELLS_BUY Set_PREMIUM( string value )
		{
			// PREMIUM is a string here, while the SPELLS_UPGRADE challenge event and the
			// SPELLS_BUY LogEventRequest send it as a number.
			request.AddString("PREMIUM", value );
			return this;
		}

	}
}
