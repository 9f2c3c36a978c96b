/*
 * Builds the GameSparks log event RATE_GAME with a numeric Button field, and reads the reply back
 * as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_RATE_GAME : GSTypedRequest<LogEventRequest_RATE_GAME, LogEventResponse>
	{
		public LogEventRequest_RATE_GAME() : base("LogEventRequest")
		{
			request.AddString("eventKey", "RATE_GAME");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		public LogEventRequest_RATE_GAME Set_Button( long value )
		{
			request.AddNumber("Button", value );
			// Returning this lets the setter chain after the constructor.
			return this;
		}

	}
}
