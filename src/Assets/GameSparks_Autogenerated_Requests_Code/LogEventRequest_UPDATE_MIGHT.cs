/*
 * Builds the GameSparks log event UPDATE_MIGHT, with no field beyond its eventKey; the reply is
 * read back as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_UPDATE_MIGHT : GSTypedRequest<LogEventRequest_UPDATE_MIGHT, LogEventResponse>
	{
		public LogEventRequest_UPDATE_MIGHT() : base("LogEventRequest")
		{
			request.AddString("eventKey", "UPDATE_MIGHT");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

	}
}
