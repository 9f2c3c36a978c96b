/*
 * Builds a LogChallengeEventRequest whose eventKey is fixed to UNIT_RECRUIT. It holds the
 * challenge instance id, a TYPE string and two numbers, PREMIUM and ID; each setter adds one field
 * and returns this for chaining, and BuildResponse wraps replies as LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_UNIT_RECRUIT : GSTypedRequest<LogChallengeEventRequest_UNIT_RECRUIT, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_UNIT_RECRUIT() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "UNIT_RECRUIT");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			// A reply that is not a GSData makes this cast throw InvalidCastException.
			return new LogChallengeEventResponse((GSData) response);
		}
		
		public LogChallengeEventRequest_UNIT_RECRUIT SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_UNIT_RECRUIT Set_TYPE( string value )
		{
			request.AddString("TYPE", value );
			return this;
		}

		public LogChallengeEventRequest_UNIT_RECRUIT Set_PREMIUM( long value )
		{
			request.AddNumber("PREMIUM", value );
			return this;
		}

		public LogChallengeEventRequest_UNIT_RECRUIT Set_ID( long value )
		{
			request.AddNumber("ID", value );
			return this;
		}

	}
}
