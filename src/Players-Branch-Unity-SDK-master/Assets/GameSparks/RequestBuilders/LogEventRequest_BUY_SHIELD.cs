/*
 * Assembles a plain LogEventRequest for BUY_SHIELD with a PackID number; it differs from the
 * premium-pack builder only in its eventKey string.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_BUY_SHIELD : GSTypedRequest<LogEventRequest_BUY_SHIELD, LogEventResponse>
	{
		public LogEventRequest_BUY_SHIELD() : base("LogEventRequest")
		{
			request.AddString("eventKey", "BUY_SHIELD");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		public LogEventRequest_BUY_SHIELD Set_PackID( long value )
		{
			request.AddNumber("PackID", value);
			return this;
		}
	}
}
