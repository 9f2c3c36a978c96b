/*
 * Builds a GameSparks LogEventRequest whose eventKey is ACHI_DESTROY, with an optional Type
 * string, and reads its reply back as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_ACHI_DESTROY : GSTypedRequest<LogEventRequest_ACHI_DESTROY, LogEventResponse>
	{
		public LogEventRequest_ACHI_DESTROY() : base("LogEventRequest")
		{
			request.AddString("eventKey", "ACHI_DESTROY");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		public LogEventRequest_ACHI_DESTROY Set_Type( string value )
		{
			request.AddString("Type", value );
			// Returning this lets the setter chain onto the new request.
			return this;
		}

	}
}
