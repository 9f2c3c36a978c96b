/*
 * Builds a LogChallengeEventRequest whose eventKey is fixed to SPELLS_USE. It carries the
 * challenge instance id and a TYPE string; both setters add one field and return this, and
 * BuildResponse wraps replies as LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_SPELLS_USE : GSTypedRequest<LogChallengeEventRequest_SPELLS_USE, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_SPELLS_USE() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "SPELLS_USE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData) response);
		}
		
		public LogChallengeEventRequest_SPELLS_USE SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_SPELLS_USE Set_TYPE( string value )
		{
			// TYPE is passed through as the given string with no checks.
			request.AddString("TYPE", value );
			return this;
		}

	}
}
