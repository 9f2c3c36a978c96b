/*
 * Builds requests that log ENTER_DUNGEON. The plain class accepts numeric REQ_UNITS and BP and
 * string LIMIT and NAME. The challenge class accepts only REQ_UNITS and LIMIT, plus the challenge
 * instance id. Each setter adds one key to the inherited request data and returns this, so
 * attributes chain in any order after construction.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_ENTER_DUNGEON : GSTypedRequest<LogEventRequest_ENTER_DUNGEON, LogEventResponse>
	{
		public LogEventRequest_ENTER_DUNGEON() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "ENTER_DUNGEON");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	
		public LogEventRequest_ENTER_DUNGEON Set_REQ_UNITS( long value )
		{
			request.AddNumber("REQ_UNITS", value);
			return this;
		}
	
		/// <summary>
		/// LIMIT is sent as a string, not a number, unlike REQ_UNITS and BP.
		/// </summary>
		public LogEventRequest_ENTER_DUNGEON Set_LIMIT( string value )
		{
			request.AddString("LIMIT", value);
			return this;
		}
	
		public LogEventRequest_ENTER_DUNGEON Set_BP( long value )
		{
			request.AddNumber("BP", value);
			return this;
		}
	
		/// <summary>
		/// The parameter is called name, but like the other setters' values it is stored under an
		/// upper-case key, here "NAME".
		/// </summary>
		public LogEventRequest_ENTER_DUNGEON Set_NAME( string name )
		{
			request.AddString("NAME", name);
			return this;
		}
	}
	
	public class LogChallengeEventRequest_ENTER_DUNGEON : GSTypedRequest<LogChallengeEventRequest_ENTER_DUNGEON, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_ENTER_DUNGEON() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "ENTER_DUNGEON");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_ENTER_DUNGEON SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	
		public LogChallengeEventRequest_ENTER_DUNGEON Set_REQ_UNITS( long value )
		{
			request.AddNumber("REQ_UNITS", value);
			return this;
		}
	
		public LogChallengeEventRequest_ENTER_DUNGEON Set_LIMIT( string value )
		{
			request.AddString("LIMIT", value);
			return this;
		}
	}
}
