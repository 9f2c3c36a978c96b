/*
 * Assembles a plain LogEventRequest for COLLECT_ACHI with a numeric ID, and wraps the reply as a
 * LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_COLLECT_ACHI : GSTypedRequest<LogEventRequest_COLLECT_ACHI, LogEventResponse>
	{
		public LogEventRequest_COLLECT_ACHI() : base("LogEventRequest")
		{
			request.AddString("eventKey", "COLLECT_ACHI");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		public LogEventRequest_COLLECT_ACHI Set_ID( long value )
		{
			// If this setter is never called, ID is left out of the request.
			request.AddNumber("ID", value);
			return this;
		}
	}
}
