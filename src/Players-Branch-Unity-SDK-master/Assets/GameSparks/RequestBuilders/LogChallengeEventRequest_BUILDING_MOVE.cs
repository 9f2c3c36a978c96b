/*
 * Assembles a LogChallengeEventRequest for the BUILDING_MOVE event. Callers chain setters for the
 * challenge instance and the ID, X and Y numbers. Each setter writes one key into the inherited
 * request data and returns this, so the calls can come in any order.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_BUILDING_MOVE : GSTypedRequest<LogChallengeEventRequest_BUILDING_MOVE, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_BUILDING_MOVE() : base("LogChallengeEventRequest")
		{
			// The event key is set once here, so every instance carries it before any setter runs.
			request.AddString("eventKey", "BUILDING_MOVE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_BUILDING_MOVE SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		public LogChallengeEventRequest_BUILDING_MOVE Set_ID( long value )
		{
			request.AddNumber("ID", value);
			return this;
		}
		public LogChallengeEventRequest_BUILDING_MOVE Set_X( long value )
		{
			request.AddNumber("X", value);
			return this;
		}
		public LogChallengeEventRequest_BUILDING_MOVE Set_Y( long value )
		{
			request.AddNumber("Y", value);
			return this;
		}
	}
}
