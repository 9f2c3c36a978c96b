/*
 * Builds requests that log DEV_SET_RESOURCE with a string RESOURCE and a numeric VALUE, in plain
 * and challenge forms. Both classes fix eventKey in the constructor and add attributes through
 * chainable setters that return this. BuildResponse converts the reply into the matching typed
 * response.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_DEV_SET_RESOURCE : GSTypedRequest<LogEventRequest_DEV_SET_RESOURCE, LogEventResponse>
	{
		public LogEventRequest_DEV_SET_RESOURCE() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "DEV_SET_RESOURCE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	
		/// <summary>
		/// Adds the resource name as a string under "RESOURCE", paired with VALUE on the same
		/// request.
		/// </summary>
		public LogEventRequest_DEV_SET_RESOURCE Set_RESOURCE( string value )
		{
			request.AddString("RESOURCE", value);
			return this;
		}
	
		/// <summary>
		/// Adds VALUE as a number; because it is a long, it can hold values beyond the int range,
		/// such as 5000000000.
		/// </summary>
		public LogEventRequest_DEV_SET_RESOURCE Set_VALUE( long value )
		{
			request.AddNumber("VALUE", value);
			return this;
		}
	}
	
	public class LogChallengeEventRequest_DEV_SET_RESOURCE : GSTypedRequest<LogChallengeEventRequest_DEV_SET_RESOURCE, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_DEV_SET_RESOURCE() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "DEV_SET_RESOURCE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_DEV_SET_RESOURCE SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	
		public LogChallengeEventRequest_DEV_SET_RESOURCE Set_RESOURCE( string value )
		{
			request.AddString("RESOURCE", value);
			return this;
		}
	
		public LogChallengeEventRequest_DEV_SET_RESOURCE Set_VALUE( long value )
		{
			request.AddNumber("VALUE", value);
			return this;
		}
	}
}
