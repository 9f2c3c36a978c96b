/*
 * Builds the GameSparks log event WILD_HUNT_SURRENDER, which carries nothing beyond its eventKey;
 * the reply is read back as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_WILD_HUNT_SURRENDER : GSTypedRequest<LogEventRequest_WILD_HUNT_SURRENDER, LogEventResponse>
	{
		public LogEventRequest_WILD_HUNT_SURRENDER() : base("LogEventRequest")
		{
			request.AddString("eventKey", "WILD_HUNT_SURRENDER");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

	}
}
