/*
 * Builds the GameSparks log event UNIT_TRAIN with three fields, TYPE as a string and UPG and
 * PREMIUM as numbers; each setter returns the request so they chain, and the reply is read as a
 * LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_UNIT_TRAIN : GSTypedRequest<LogEventRequest_UNIT_TRAIN, LogEventResponse>
	{
		public LogEventRequest_UNIT_TRAIN() : base("LogEventRequest")
		{
			request.AddString("eventKey", "UNIT_TRAIN");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		public LogEventRequest_UNIT_TRAIN Set_TYPE( string value )
		{
			request.AddString("TYPE", value );
			return this;
		}

		public LogEventRequest_UNIT_TRAIN Set_UPG( long value )
		{
			request.AddNumber("UPG", value );
			return this;
		}

		public LogEventRequest_UNIT_TRAIN Set_PREMIUM( long value )
		{
			request.AddNumber("PREMIUM", value );
			return this;
		}

	}
}
