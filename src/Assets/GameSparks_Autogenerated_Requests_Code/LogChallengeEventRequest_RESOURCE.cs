/*
 * Builds a LogChallengeEventRequest whose eventKey is fixed to RESOURCE. It carries the challenge
 * instance id plus two numeric fields, PRIMARY and SECONDARY, each added by its own setter that
 * returns the same instance.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_RESOURCE : GSTypedRequest<LogChallengeEventRequest_RESOURCE, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_RESOURCE() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "RESOURCE");
		}
		
		/// <summary>
		/// The raw reply is cast to GSData and wrapped in a LogChallengeEventResponse.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData) response);
		}
		
		public LogChallengeEventRequest_RESOURCE SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_RESOURCE Set_PRIMARY( long value )
		{
			// Nothing here requires both PRIMARY and SECONDARY to be set; each setter is
			// independent.
			request.AddNumber("PRIMARY", value );
			return this;
		}

		public LogChallengeEventRequest_RESOURCE Set_SECONDARY( long value )
		{
			request.AddNumber("SECONDARY", value );
			return this;
		}

	}
}
