/*
 * Builds a LogChallengeEventRequest whose eventKey is fixed to UNIT_DESTROY. It carries the
 * challenge instance id, a nested ID object, a numeric B_ID and a TYPE string; every setter adds
 * one field and returns this, so they chain in any order.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_UNIT_DESTROY : GSTypedRequest<LogChallengeEventRequest_UNIT_DESTROY, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_UNIT_DESTROY() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "UNIT_DESTROY");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData) response);
		}
		
		public LogChallengeEventRequest_UNIT_DESTROY SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_UNIT_DESTROY Set_ID( GSData value )
		{
			// The UNIT_DESTROY LogEventRequest sends ID as a number list, but this challenge
			// version sends it as a nested object.
			request.AddObject("ID", value );
			return this;
		}

		public LogChallengeEventRequest_UNIT_DESTROY Set_B_ID( long value )
		{
			request.AddNumber("B_ID", value );
			return this;
		}

		public LogChallengeEventRequest_UNIT_DESTROY Set_TYPE( string value )
		{
			request.AddString("TYPE", value );
			return this;
		}

	}
}
