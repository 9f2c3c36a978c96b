/*
 * Builds requests that log DEV_BOTTLES with two string attributes, ACTION and BOTTLE, in plain and
 * challenge forms. Each class's constructor sets eventKey, and its setters add strings to the
 * inherited request data and return this for chaining. BuildResponse turns the reply into a
 * LogEventResponse or a LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_DEV_BOTTLES : GSTypedRequest<LogEventRequest_DEV_BOTTLES, LogEventResponse>
	{
		public LogEventRequest_DEV_BOTTLES() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "DEV_BOTTLES");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	
		/// <summary>
		/// Stores the value unchanged under "ACTION"; its contents are not checked here.
		/// </summary>
		public LogEventRequest_DEV_BOTTLES Set_ACTION( string value )
		{
			request.AddString("ACTION", value);
			return this;
		}
	
		public LogEventRequest_DEV_BOTTLES Set_BOTTLE( string value )
		{
			request.AddString("BOTTLE", value);
			return this;
		}
	}
	
	public class LogChallengeEventRequest_DEV_BOTTLES : GSTypedRequest<LogChallengeEventRequest_DEV_BOTTLES, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_DEV_BOTTLES() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "DEV_BOTTLES");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_DEV_BOTTLES SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	
		/// <summary>
		/// Uses the same keys as the plain class, so the challenge form differs only in carrying
		/// challengeInstanceId.
		/// </summary>
		public LogChallengeEventRequest_DEV_BOTTLES Set_ACTION( string value )
		{
			request.AddString("ACTION", value);
			return this;
		}
	
		public LogChallengeEventRequest_DEV_BOTTLES Set_BOTTLE( string value )
		{
			request.AddString("BOTTLE", value);
			return this;
		}
	}
}
