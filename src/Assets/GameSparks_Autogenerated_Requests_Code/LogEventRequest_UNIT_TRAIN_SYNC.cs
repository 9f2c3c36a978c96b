/*
 * Builds the GameSparks log event UNIT_TRAIN_SYNC, which carries no field beyond its eventKey; the
 * reply is read back as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_UNIT_TRAIN_SYNC : GSTypedRequest<LogEventRequest_UNIT_TRAIN_SYNC, LogEventResponse>
	{
		public LogEventRequest_UNIT_TRAIN_SYNC() : base("LogEventRequest")
		{
			request.AddString("eventKey", "UNIT_TRAIN_SYNC");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

	}
}
