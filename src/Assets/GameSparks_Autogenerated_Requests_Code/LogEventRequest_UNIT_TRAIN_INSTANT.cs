/*
 * Builds the GameSparks log event UNIT_TRAIN_INSTANT, which carries no field beyond its eventKey;
 * the reply is read back as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_UNIT_TRAIN_INSTANT : GSTypedRequest<LogEventRequest_UNIT_TRAIN_INSTANT, LogEventResponse>
	{
		public LogEventRequest_UNIT_TRAIN_INSTANT() : base("LogEventRequest")
		{
			request.AddString("eventKey", "UNIT_TRAIN_INSTANT");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

	}
}
