/*
 * Builds requests that log DECORATION_SELL with one numeric ID attribute, as a plain event or a
 * challenge event. A caller constructs the request, which already holds the eventKey. It then
 * calls Set_ID and, for the challenge form, SetChallengeInstanceId in either order, since each
 * setter only adds a key to the shared request data.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_DECORATION_SELL : GSTypedRequest<LogEventRequest_DECORATION_SELL, LogEventResponse>
	{
		public LogEventRequest_DECORATION_SELL() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "DECORATION_SELL");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	
		public LogEventRequest_DECORATION_SELL Set_ID( long value )
		{
			request.AddNumber("ID", value);
			return this;
		}
	}
	
	public class LogChallengeEventRequest_DECORATION_SELL : GSTypedRequest<LogChallengeEventRequest_DECORATION_SELL, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_DECORATION_SELL() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "DECORATION_SELL");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_DECORATION_SELL SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	
		/// <summary>
		/// Uses the same key and type as the plain class's Set_ID, so both variants send the ID
		/// identically.
		/// </summary>
		public LogChallengeEventRequest_DECORATION_SELL Set_ID( long value )
		{
			request.AddNumber("ID", value);
			return this;
		}
	}
}
