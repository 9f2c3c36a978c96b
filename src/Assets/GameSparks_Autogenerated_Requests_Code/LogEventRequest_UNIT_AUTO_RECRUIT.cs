/*
 * Builds a LogEventRequest whose eventKey is fixed to UNIT_AUTO_RECRUIT, with a TYPE string and a
 * numeric ID. These are the same fields as the challenge version minus the challenge instance id,
 * and each setter returns this.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_UNIT_AUTO_RECRUIT : GSTypedRequest<LogEventRequest_UNIT_AUTO_RECRUIT, LogEventResponse>
	{
		public LogEventRequest_UNIT_AUTO_RECRUIT() : base("LogEventRequest")
		{
			request.AddString("eventKey", "UNIT_AUTO_RECRUIT");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		public LogEventRequest_UNIT_AUTO_RECRUIT Set_TYPE( string value )
		{
			request.AddString("TYPE", value );
			return this;
		}

		public LogEventRequest_UNIT_AUTO_RECRUIT Set_ID( long value )
		{
			request.AddNumber("ID", value );
			return this;
		}

	}
}
