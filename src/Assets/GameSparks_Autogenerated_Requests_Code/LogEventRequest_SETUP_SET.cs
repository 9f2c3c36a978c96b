/*
 * Builds a LogEventRequest whose eventKey is fixed to SETUP_SET, with a numeric SETUP_ID and an
 * untyped SETUP value.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_SETUP_SET : GSTypedRequest<LogEventRequest_SETUP_SET, LogEventResponse>
	{
		public LogEventRequest_SETUP_SET() : base("LogEventRequest")
		{
			request.AddString("eventKey", "SETUP_SET");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		public LogEventRequest_SETUP_SET Set_SETUP_ID( long value )
		{
			request.AddNumber("SETUP_ID", value );
			return this;
		}

		/// <summary>
		/// SETUP takes any object, added through a cast to GSRequestData; the cast throws
		/// InvalidCastException if request has another type.
		/// </summary>
		public LogEventRequest_SETUP_SET Set_SETUP( object value )
		{
			((GSRequestData) request).Add("SETUP", value );
			return this;
		}

	}
}
