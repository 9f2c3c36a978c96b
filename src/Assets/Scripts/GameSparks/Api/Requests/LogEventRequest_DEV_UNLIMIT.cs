/*
 * Builds requests that log DEV_UNLIMIT with no attributes, as a plain event or as a challenge
 * event.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_DEV_UNLIMIT : GSTypedRequest<LogEventRequest_DEV_UNLIMIT, LogEventResponse>
	{
		public LogEventRequest_DEV_UNLIMIT() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "DEV_UNLIMIT");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	}
	
	/// <summary>
	/// This is the challenge form: it passes LogChallengeEventRequest to the base, adds the same
	/// eventKey as the plain class and accepts a challenge instance id through a chainable setter.
	/// </summary>
	public class LogChallengeEventRequest_DEV_UNLIMIT : GSTypedRequest<LogChallengeEventRequest_DEV_UNLIMIT, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_DEV_UNLIMIT() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "DEV_UNLIMIT");
		}
		
		/// <summary>
		/// Casts the reply to GSData and wraps it as a LogChallengeEventResponse.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_DEV_UNLIMIT SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	}
}
