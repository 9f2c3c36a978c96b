/*
 * Builds a LogEventRequest whose eventKey is fixed to UNIT_DEATH, with one field, ID, and wraps
 * replies as LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using System.Collections.Generic;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_UNIT_DEATH : GSTypedRequest<LogEventRequest_UNIT_DEATH, LogEventResponse>
	{
		public LogEventRequest_UNIT_DEATH() : base("LogEventRequest")
		{
			request.AddString("eventKey", "UNIT_DEATH");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		public LogEventRequest_UNIT_DEATH Set_ID( List<int> value )
		{
			// ID is a list of ints sent as one number list, whereas the UNIT_DEATH challenge event
			// sends a nested object.
			request.AddNumberList("ID", value );
			return this;
		}

	}
}
