/*
 * Builds the GameSparks log event VILLAGE_VIEW, carrying an ID string, and reads the reply back as
 * a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_VILLAGE_VIEW : GSTypedRequest<LogEventRequest_VILLAGE_VIEW, LogEventResponse>
	{
		public LogEventRequest_VILLAGE_VIEW() : base("LogEventRequest")
		{
			request.AddString("eventKey", "VILLAGE_VIEW");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		public LogEventRequest_VILLAGE_VIEW Set_ID( string value )
		{
			request.AddString("ID", value );
			// Returning this lets the setter chain onto the new request.
			return this;
		}

	}
}
