/*
 * Assembles a plain LogEventRequest for BUY_HERO_SLOT that carries only its fixed event key and
 * wraps the reply as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_BUY_HERO_SLOT : GSTypedRequest<LogEventRequest_BUY_HERO_SLOT, LogEventResponse>
	{
		public LogEventRequest_BUY_HERO_SLOT() : base("LogEventRequest")
		{
			request.AddString("eventKey", "BUY_HERO_SLOT");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	}
}
