/*
 * Builds a LogEventRequest whose eventKey is fixed to SHIELD_CHECK, without a challenge instance
 * id, carrying one string ID set by a chaining setter. Replies are cast to GSData and wrapped as
 * LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_SHIELD_CHECK : GSTypedRequest<LogEventRequest_SHIELD_CHECK, LogEventResponse>
	{
		public LogEventRequest_SHIELD_CHECK() : base("LogEventRequest")
		{
			request.AddString("eventKey", "SHIELD_CHECK");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		public LogEventRequest_SHIELD_CHECK Set_ID( string value )
		{
			request.AddString("ID", value );
			return this;
		}

	}
}
