/*
 * Builds requests that log DEFENSE_FINISH; the System.Collections.Generic import is needed for the
 * List<int> taken by Set_DH. Each BuildResponse casts the reply to GSData before wrapping it.
 */
using System.Collections.Generic;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_DEFENSE_FINISH : GSTypedRequest<LogEventRequest_DEFENSE_FINISH, LogEventResponse>
	{
		public LogEventRequest_DEFENSE_FINISH() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "DEFENSE_FINISH");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	
		/// <summary>
		/// Sends the whole list as a numeric list under "DH"; only the plain class has this setter.
		/// </summary>
		public LogEventRequest_DEFENSE_FINISH Set_DH( List<int> value )
		{
			request.AddNumberList("DH", value);
			return this;
		}
	}
	
	public class LogChallengeEventRequest_DEFENSE_FINISH : GSTypedRequest<LogChallengeEventRequest_DEFENSE_FINISH, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_DEFENSE_FINISH() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "DEFENSE_FINISH");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_DEFENSE_FINISH SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	
		/// <summary>
		/// Only the challenge class accepts LEVEL, and it has no Set_DH, so the two variants carry
		/// different attributes for the same eventKey.
		/// </summary>
		public LogChallengeEventRequest_DEFENSE_FINISH Set_LEVEL( long value )
		{
			request.AddNumber("LEVEL", value);
			return this;
		}
	}
}
