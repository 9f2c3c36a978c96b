/*
 * Builds a LogEventRequest whose eventKey is fixed to RESOURCE, with numeric PRIMARY and SECONDARY
 * fields set by chaining setters. These are the same fields as the RESOURCE challenge event, but
 * no challenge instance id is sent.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_RESOURCE : GSTypedRequest<LogEventRequest_RESOURCE, LogEventResponse>
	{
		public LogEventRequest_RESOURCE() : base("LogEventRequest")
		{
			request.AddString("eventKey", "RESOURCE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		public LogEventRequest_RESOURCE Set_PRIMARY( long value )
		{
			request.AddNumber("PRIMARY", value );
			return this;
		}

		public LogEventRequest_RESOURCE Set_SECONDARY( long value )
		{
			request.AddNumber("SECONDARY", value );
			return this;
		}

	}
}
