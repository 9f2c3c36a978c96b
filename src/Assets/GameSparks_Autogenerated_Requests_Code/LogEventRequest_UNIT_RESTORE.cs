/*
 * Builds a LogEventRequest whose eventKey is fixed to UNIT_RESTORE and that carries nothing else.
 * Replies are cast to GSData and wrapped as LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_UNIT_RESTORE : GSTypedRequest<LogEventRequest_UNIT_RESTORE, LogEventResponse>
	{
		public LogEventRequest_UNIT_RESTORE() : base("LogEventRequest")
		{
			request.AddString("eventKey", "UNIT_RESTORE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}
	}
}
