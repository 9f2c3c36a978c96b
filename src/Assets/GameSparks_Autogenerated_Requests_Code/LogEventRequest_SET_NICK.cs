/*
 * Builds a LogEventRequest whose eventKey is fixed to SET_NICK, with a Nick string and a numeric
 * GEN, each set by a setter that returns this for chaining.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_SET_NICK : GSTypedRequest<LogEventRequest_SET_NICK, LogEventResponse>
	{
		public LogEventRequest_SET_NICK() : base("LogEventRequest")
		{
			request.AddString("eventKey", "SET_NICK");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		public LogEventRequest_SET_NICK Set_Nick( string value )
		{
			request.AddString("Nick", value );
			return this;
		}

		public LogEventRequest_SET_NICK Set_GEN( long value )
		{
			// The SET_NICK challenge event has no GEN field.
			request.AddNumber("GEN", value );
			return this;
		}

	}
}
