/*
 * Assembles a plain LogEventRequest for BUY_PREMIUM_PACK with a single PackID number, added by a
 * setter that returns this; the reply is wrapped as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_BUY_PREMIUM_PACK : GSTypedRequest<LogEventRequest_BUY_PREMIUM_PACK, LogEventResponse>
	{
		public LogEventRequest_BUY_PREMIUM_PACK() : base("LogEventRequest")
		{
			request.AddString("eventKey", "BUY_PREMIUM_PACK");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		public LogEventRequest_BUY_PREMIUM_PACK Set_PackID( long value )
		{
			request.AddNumber("PackID", value);
			return this;
		}
	}
}
