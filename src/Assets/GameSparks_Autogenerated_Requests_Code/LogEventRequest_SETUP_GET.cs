/*
 * Builds a LogEventRequest whose eventKey is fixed to SETUP_GET; its only extra field is SETUP_ID.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_SETUP_GET : GSTypedRequest<LogEventRequest_SETUP_GET, LogEventResponse>
	{
		public LogEventRequest_SETUP_GET() : base("LogEventRequest")
		{
			request.AddString("eventKey", "SETUP_GET");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		public LogEventRequest_SETUP_GET Set_SETUP_ID( int value )
		{
			// SETUP_ID is an int sent as a number here, while the SETUP_GET challenge event sends
			// it as a string.
			request.AddNumber("SETUP_ID", value );
			return this;
		}

	}
}
