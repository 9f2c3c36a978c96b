/*
 * Assembles a plain LogEventRequest for BUY_HERO_FOR_RUNES with an AMMOUNT number and a ROLL
 * string, each added by a setter that returns this.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_BUY_HERO_FOR_RUNES : GSTypedRequest<LogEventRequest_BUY_HERO_FOR_RUNES, LogEventResponse>
	{
		public LogEventRequest_BUY_HERO_FOR_RUNES() : base("LogEventRequest")
		{
			request.AddString("eventKey", "BUY_HERO_FOR_RUNES");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		public LogEventRequest_BUY_HERO_FOR_RUNES Set_AMMOUNT( long value )
		{
			request.AddNumber("AMMOUNT", value);
			return this;
		}
		public LogEventRequest_BUY_HERO_FOR_RUNES Set_ROLL( string value )
		{
			// ROLL is added as a string; the challenge variant of this event has no such setter.
			request.AddString("ROLL", value);
			return this;
		}
	}
}
