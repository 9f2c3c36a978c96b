/*
 * Builds requests that log DEFENSE_LOAD. The plain class takes a numeric LEVEL; the challenge
 * class takes only the challenge instance id, so a level cannot be attached through it. Both
 * constructors set eventKey before any setter runs, and BuildResponse wraps the reply as the
 * matching typed response.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_DEFENSE_LOAD : GSTypedRequest<LogEventRequest_DEFENSE_LOAD, LogEventResponse>
	{
		public LogEventRequest_DEFENSE_LOAD() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "DEFENSE_LOAD");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	
		/// <summary>
		/// Adds LEVEL as a number and returns this for chaining.
		/// </summary>
		public LogEventRequest_DEFENSE_LOAD Set_LEVEL( long value )
		{
			request.AddNumber("LEVEL", value);
			return this;
		}
	}
	
	public class LogChallengeEventRequest_DEFENSE_LOAD : GSTypedRequest<LogChallengeEventRequest_DEFENSE_LOAD, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_DEFENSE_LOAD() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "DEFENSE_LOAD");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_DEFENSE_LOAD SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	}
}
