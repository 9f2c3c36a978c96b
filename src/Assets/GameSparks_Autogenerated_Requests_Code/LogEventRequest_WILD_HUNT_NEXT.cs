/*
 * Builds the GameSparks log event WILD_HUNT_NEXT, carrying Try as a number, and reads the reply
 * back as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_WILD_HUNT_NEXT : GSTypedRequest<LogEventRequest_WILD_HUNT_NEXT, LogEventResponse>
	{
		public LogEventRequest_WILD_HUNT_NEXT() : base("LogEventRequest")
		{
			request.AddString("eventKey", "WILD_HUNT_NEXT");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		public LogEventRequest_WILD_HUNT_NEXT Set_Try( long value )
		{
			request.AddNumber("Try", value );
			// Stored with AddNumber; returning this lets calls chain.
			return this;
		}

	}
}
