/*
 * Builds a LogEventRequest whose eventKey is fixed to GET_MAIL_REWARD and wraps replies as
 * LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_GET_MAIL_REWARD : GSTypedRequest<LogEventRequest_GET_MAIL_REWARD, LogEventResponse>
	{
		public LogEventRequest_GET_MAIL_REWARD() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_MAIL_REWARD");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		/// <summary>
		/// Stores the value under the number field REWARD_ID, not under the method's own name, and
		/// returns this for chaining.
		/// </summary>
		public LogEventRequest_GET_MAIL_REWARD Reward_ID( long value )
		{
			request.AddNumber("REWARD_ID", value );
			return this;
		}

	}
}
