/*
 * Builds a LogChallengeEventRequest whose eventKey is fixed to SETUP_GET. It has chaining setters
 * for the challenge instance id and for SETUP_ID, and wraps each reply as a
 * LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_SETUP_GET : GSTypedRequest<LogChallengeEventRequest_SETUP_GET, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_SETUP_GET() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "SETUP_GET");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData) response);
		}
		
		public LogChallengeEventRequest_SETUP_GET SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_SETUP_GET Set_SETUP_ID( string value )
		{
			// SETUP_ID is sent as a string here, whereas the SETUP_SET challenge event sends it as
			// a number.
			request.AddString("SETUP_ID", value );
			return this;
		}

	}
}
