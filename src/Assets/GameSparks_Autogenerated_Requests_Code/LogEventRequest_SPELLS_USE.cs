/*
 * Builds a LogEventRequest whose eventKey is fixed to SPELLS_USE, with a single TYPE string set by
 * a chaining setter, and wraps replies as LogEventResponse. Unlike the challenge version, it
 * carries no challenge instance id.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_SPELLS_USE : GSTypedRequest<LogEventRequest_SPELLS_USE, LogEventResponse>
	{
		public LogEventRequest_SPELLS_USE() : base("LogEventRequest")
		{
			request.AddString("eventKey", "SPELLS_USE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		public LogEventRequest_SPELLS_USE Set_TYPE( string value )
		{
			request.AddString("TYPE", value );
			return this;
		}

	}
}
