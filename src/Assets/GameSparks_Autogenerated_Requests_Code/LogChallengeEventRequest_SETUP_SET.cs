/*
 * Builds a LogChallengeEventRequest whose eventKey is fixed to SETUP_SET. It carries a numeric
 * SETUP_ID and a nested SETUP object, and each setter adds one field and returns this, so the
 * calls can be chained in any order.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_SETUP_SET : GSTypedRequest<LogChallengeEventRequest_SETUP_SET, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_SETUP_SET() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "SETUP_SET");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData) response);
		}
		
		public LogChallengeEventRequest_SETUP_SET SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_SETUP_SET Set_SETUP_ID( long value )
		{
			request.AddNumber("SETUP_ID", value );
			return this;
		}

		public LogChallengeEventRequest_SETUP_SET Set_SETUP( GSData value )
		{
			// The GSData is added as one nested object under SETUP, so its inner fields travel
			// together.
			request.AddObject("SETUP", value );
			return this;
		}

	}
}
