/*
 * Builds the GameSparks log event WORKER_BUY, with no field beyond its eventKey; the reply is read
 * back as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_WORKER_BUY : GSTypedRequest<LogEventRequest_WORKER_BUY, LogEventResponse>
	{
		public LogEventRequest_WORKER_BUY() : base("LogEventRequest")
		{
			request.AddString("eventKey", "WORKER_BUY");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

	}
}
