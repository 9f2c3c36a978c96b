/*
 * Builds a LogEventRequest whose eventKey is fixed to HERO_RESTORE and that carries no caller-set
 * fields. Replies are cast to GSData and wrapped as LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_HERO_RESTORE : GSTypedRequest<LogEventRequest_HERO_RESTORE, LogEventResponse>
	{
		public LogEventRequest_HERO_RESTORE() : base("LogEventRequest")
		{
			request.AddString("eventKey", "HERO_RESTORE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}
	}
}
