/*
 * Builds a LogEventRequest whose eventKey is fixed to GET_GUILD_TROPHIES and that has no other
 * fields. Each reply is cast to GSData and wrapped as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_GET_GUILD_TROPHIES : GSTypedRequest<LogEventRequest_GET_GUILD_TROPHIES, LogEventResponse>
	{
		public LogEventRequest_GET_GUILD_TROPHIES() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_GUILD_TROPHIES");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}
	}
}
