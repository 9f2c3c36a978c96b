/*
 * Builds the GameSparks log event ATTACK_PLAYER, carrying an ID string, and reads the reply back
 * as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_ATTACK_PLAYER : GSTypedRequest<LogEventRequest_ATTACK_PLAYER, LogEventResponse>
	{
		public LogEventRequest_ATTACK_PLAYER() : base("LogEventRequest")
		{
			request.AddString("eventKey", "ATTACK_PLAYER");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		public LogEventRequest_ATTACK_PLAYER Set_ID( string value )
		{
			request.AddString("ID", value );
			return this;
		}

	}
}
