/*
 * Builds a LogEventRequest whose eventKey is fixed to SPELLS_SELL. Its only extra field is a TYPE
 * string, set by a setter that returns this so it can chain, and replies are wrapped as
 * LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_SPELLS_SELL : GSTypedRequest<LogEventRequest_SPELLS_SELL, LogEventResponse>
	{
		public LogEventRequest_SPELLS_SELL() : base("LogEventRequest")
		{
			request.AddString("eventKey", "SPELLS_SELL");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		public LogEventRequest_SPELLS_SELL Set_TYPE( string value )
		{
			request.AddString("TYPE", value );
			return this;
		}

	}
}
