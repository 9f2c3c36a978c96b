/*
 * Builds a LogChallengeEventRequest whose eventKey is fixed to SHIELD_CHECK. It carries the
 * challenge instance id and a string ID, each set through a chaining setter, and the reply is cast
 * to GSData and wrapped as a LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_SHIELD_CHECK : GSTypedRequest<LogChallengeEventRequest_SHIELD_CHECK, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_SHIELD_CHECK() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "SHIELD_CHECK");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData) response);
		}
		
		public LogChallengeEventRequest_SHIELD_CHECK SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_SHIELD_CHECK Set_ID( string value )
		{
			// ID is sent as a string for this event.
			request.AddString("ID", value );
			return this;
		}

	}
}
