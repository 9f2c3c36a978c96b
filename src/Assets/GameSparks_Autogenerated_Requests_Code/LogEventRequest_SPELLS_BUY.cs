/*
 * Builds a LogEventRequest whose eventKey is fixed to SPELLS_BUY, with TYPE and PREMIUM fields set
 * by chaining setters.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_SPELLS_BUY : GSTypedRequest<LogEventRequest_SPELLS_BUY, LogEventResponse>
	{
		public LogEventRequest_SPELLS_BUY() : base("LogEventRequest")
		{
			request.AddString("eventKey", "SPELLS_BUY");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		public LogEventRequest_SPELLS_BUY Set_TYPE( string value )
		{
			request.AddString("TYPE", value );
			return this;
		}

		public LogEventRequest_SPELLS_BUY Set_PREMIUM( int value )
		{
			// PREMIUM takes an int and goes out as a number, whereas the SPELLS_BUY challenge
			// event sends it as a string.
			request.AddNumber("PREMIUM", value );
			return this;
		}

	}
}
