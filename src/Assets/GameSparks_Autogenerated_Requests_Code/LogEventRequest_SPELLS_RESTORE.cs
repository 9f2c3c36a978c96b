/*
 * Builds a LogEventRequest whose eventKey is fixed to SPELLS_RESTORE, with one numeric field, P,
 * set through a chaining setter. Replies are cast to GSData and wrapped as LogEventResponse, and
 * the cast throws if the reply has another type.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_SPELLS_RESTORE : GSTypedRequest<LogEventRequest_SPELLS_RESTORE, LogEventResponse>
	{
		public LogEventRequest_SPELLS_RESTORE() : base("LogEventRequest")
		{
			request.AddString("eventKey", "SPELLS_RESTORE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		public LogEventRequest_SPELLS_RESTORE Set_P( int value )
		{
			request.AddNumber("P", value );
			return this;
		}

	}
}
