/*
 * Builds a LogEventRequest whose eventKey is fixed to GUILD_DONATE_TROPHIES and wraps replies as
 * LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_GUILD_DONATE_TROPHIES : GSTypedRequest<LogEventRequest_GUILD_DONATE_TROPHIES, LogEventResponse>
	{
		public LogEventRequest_GUILD_DONATE_TROPHIES() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GUILD_DONATE_TROPHIES");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		/// <summary>
		/// Stores the value under the number field DONATE, which differs from the method name, and
		/// returns this so calls can chain.
		/// </summary>
		public LogEventRequest_GUILD_DONATE_TROPHIES Donate_Trophies( long value )
		{
			request.AddNumber("DONATE", value );
			return this;
		}

	}
}
