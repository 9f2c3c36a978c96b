/*
 * Builds plain and challenge variants of a request that logs COLLECT_RESOURCES_ID, each carrying a
 * numeric ID attribute. The constructor fixes the eventKey first. Setters then add attributes to
 * the same inherited request data and return this for chaining. BuildResponse casts the reply to
 * GSData for the typed response.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_COLLECT_RESOURCES_ID : GSTypedRequest<LogEventRequest_COLLECT_RESOURCES_ID, LogEventResponse>
	{
		public LogEventRequest_COLLECT_RESOURCES_ID() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "COLLECT_RESOURCES_ID");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	
		/// <summary>
		/// Stores the ID as a number under the key "ID"; because the parameter is a long, callers
		/// passing an int widen implicitly.
		/// </summary>
		public LogEventRequest_COLLECT_RESOURCES_ID Set_ID( long value )
		{
			request.AddNumber("ID", value);
			return this;
		}
	}
	
	public class LogChallengeEventRequest_COLLECT_RESOURCES_ID : GSTypedRequest<LogChallengeEventRequest_COLLECT_RESOURCES_ID, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_COLLECT_RESOURCES_ID() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "COLLECT_RESOURCES_ID");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_COLLECT_RESOURCES_ID SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	
		public LogChallengeEventRequest_COLLECT_RESOURCES_ID Set_ID( long value )
		{
			request.AddNumber("ID", value);
			return this;
		}
	}
}
