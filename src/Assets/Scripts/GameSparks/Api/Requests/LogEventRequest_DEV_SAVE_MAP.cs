/*
 * Builds requests that log DEV_SAVE_MAP with string NAME and DESC attributes, in plain and
 * challenge forms. Setters add each string to the inherited request data and return this, so a
 * caller chains Set_NAME and Set_DESC after construction. The challenge form also takes a
 * challenge instance id.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_DEV_SAVE_MAP : GSTypedRequest<LogEventRequest_DEV_SAVE_MAP, LogEventResponse>
	{
		public LogEventRequest_DEV_SAVE_MAP() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "DEV_SAVE_MAP");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	
		/// <summary>
		/// Adds the name string under "NAME" and passes the value through as given.
		/// </summary>
		public LogEventRequest_DEV_SAVE_MAP Set_NAME( string value )
		{
			request.AddString("NAME", value);
			return this;
		}
	
		public LogEventRequest_DEV_SAVE_MAP Set_DESC( string value )
		{
			request.AddString("DESC", value);
			return this;
		}
	}
	
	public class LogChallengeEventRequest_DEV_SAVE_MAP : GSTypedRequest<LogChallengeEventRequest_DEV_SAVE_MAP, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_DEV_SAVE_MAP() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "DEV_SAVE_MAP");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		/// <summary>
		/// Any challenge id given is stored alongside NAME and DESC in the one request payload.
		/// </summary>
		public LogChallengeEventRequest_DEV_SAVE_MAP SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	
		public LogChallengeEventRequest_DEV_SAVE_MAP Set_NAME( string value )
		{
			request.AddString("NAME", value);
			return this;
		}
	
		public LogChallengeEventRequest_DEV_SAVE_MAP Set_DESC( string value )
		{
			request.AddString("DESC", value);
			return this;
		}
	}
}
