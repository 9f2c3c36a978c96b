/*
 * Builds the GameSparks log event BOTTLE_BUY_SLOT, carrying HOW_MANY as a number, and reads the
 * reply back as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_BOTTLE_BUY_SLOT : GSTypedRequest<LogEventRequest_BOTTLE_BUY_SLOT, LogEventResponse>
	{
		public LogEventRequest_BOTTLE_BUY_SLOT() : base("LogEventRequest")
		{
			request.AddString("eventKey", "BOTTLE_BUY_SLOT");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		public LogEventRequest_BOTTLE_BUY_SLOT Set_HOW_MANY( long value )
		{
			request.AddNumber("HOW_MANY", value );
			// Stored with AddNumber; returning this lets calls chain.
			return this;
		}

	}
}
