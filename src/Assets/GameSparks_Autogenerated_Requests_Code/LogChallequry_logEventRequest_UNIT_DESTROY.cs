/*
 * Builds a LogEventRequest whose eventKey is fixed to UNIT_DESTROY, with no challenge instance id.
 * Its setters add ID as a number list, B_ID as a number and TYPE as a string, and each returns
 * this.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using System.Collections.Generic;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_UNIT_DESTROY : GSTypedRequest<LogEventRequest_UNIT_DESTROY, LogEventResponse>
	{
		public LogEventRequest_UNIT_DESTROY() : base("LogEventRequest")
		{
			request.AddString("eventKey", "UNIT_DESTROY");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		public LogEventRequest_UNIT_DESTROY Set_ID( List<int> value )
		{
			// The whole List<int> is added as one number list under ID.
			request.AddNumberList("ID", value );
			return this;
		}

		public LogEventRequest_UNIT_DESTROY Set_B_ID( long value )
		{
			request.AddNumber("B_ID", value );
			return this;
		}

		public LogEventRequest_UNIT_DESTROY Set_TYPE( string value )
		{
			request.AddString("TYPE", value );
			return this;
		}

	}
}
