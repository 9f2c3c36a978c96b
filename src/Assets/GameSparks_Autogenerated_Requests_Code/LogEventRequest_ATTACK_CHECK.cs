/*
 * Builds a GameSparks LogEventRequest whose eventKey is ACHI_DESTROY's sibling ATTACK_CHECK, with
 * a UID string, and reads its reply as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_ATTACK_CHECK : GSTypedRequest<LogEventRequest_ATTACK_CHECK, LogEventResponse>
	{
		public LogEventRequest_ATTACK_CHECK() : base("LogEventRequest")
		{
			request.AddString("eventKey", "ATTACK_CHECK");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			// Casts the raw reply to GSData and wraps it in the typed response.
			return new LogEventResponse((GSData) response);
		}

		public LogEventRequest_ATTACK_CHECK Set_UID( string value )
		{
			request.AddString("UID", value );
			// Returning this lets the setter chain onto the new request.
			return this;
		}

	}
}
