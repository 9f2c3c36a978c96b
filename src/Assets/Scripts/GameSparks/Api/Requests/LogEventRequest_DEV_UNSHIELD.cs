/*
 * Builds requests that log DEV_UNSHIELD with no attributes, as a plain event or as a challenge
 * event.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_DEV_UNSHIELD : GSTypedRequest<LogEventRequest_DEV_UNSHIELD, LogEventResponse>
	{
		public LogEventRequest_DEV_UNSHIELD() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "DEV_UNSHIELD");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	}
	
	/// <summary>
	/// This is the challenge form: the base type name is LogChallengeEventRequest, the eventKey
	/// matches the plain class, and a challenge instance id can be chained on.
	/// </summary>
	public class LogChallengeEventRequest_DEV_UNSHIELD : GSTypedRequest<LogChallengeEventRequest_DEV_UNSHIELD, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_DEV_UNSHIELD() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "DEV_UNSHIELD");
		}
		
		/// <summary>
		/// Casts the reply to GSData and wraps it as a LogChallengeEventResponse.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_DEV_UNSHIELD SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	}
}
