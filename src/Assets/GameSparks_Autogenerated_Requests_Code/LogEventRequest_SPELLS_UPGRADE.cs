/*
 * Builds a LogEventRequest whose eventKey is fixed to SPELLS_UPGRADE, with a TYPE string and a
 * numeric PREMIUM. It mirrors the SPELLS_UPGRADE challenge event, except that no challenge
 * instance id is sent.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_SPELLS_UPGRADE : GSTypedRequest<LogEventRequest_SPELLS_UPGRADE, LogEventResponse>
	{
		public LogEventRequest_SPELLS_UPGRADE() : base("LogEventRequest")
		{
			request.AddString("eventKey", "SPELLS_UPGRADE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			// Replies that are not GSData make this cast throw.
			return new LogEventResponse((GSData) response);
		}

		public LogEventRequest_SPELLS_UPGRADE Set_TYPE( string value )
		{
			request.AddString("TYPE", value );
			return this;
		}

		public LogEventRequest_SPELLS_UPGRADE Set_PREMIUM( long value )
		{
			request.AddNumber("PREMIUM", value );
			return this;
		}

	}
}
