/*
 * Builds requests that log DEFENSE_WAVE_FINISH with numeric ID and LVL attributes and a HEROES
 * attribute. Both classes share the ID and LVL setters but send HEROES in different shapes: a
 * numeric list in the plain class and a GSData object in the challenge class. Setters write into
 * the inherited request data and return this, so they chain in any order after construction.
 */
using System.Collections.Generic;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_DEFENSE_WAVE_FINISH : GSTypedRequest<LogEventRequest_DEFENSE_WAVE_FINISH, LogEventResponse>
	{
		public LogEventRequest_DEFENSE_WAVE_FINISH() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "DEFENSE_WAVE_FINISH");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	
		public LogEventRequest_DEFENSE_WAVE_FINISH Set_ID( long value )
		{
			request.AddNumber("ID", value);
			return this;
		}
	
		public LogEventRequest_DEFENSE_WAVE_FINISH Set_LVL( long value )
		{
			request.AddNumber("LVL", value);
			return this;
		}
	
		/// <summary>
		/// Passes the List&lt;int&gt; to AddNumberList, so HEROES goes out as a list of numbers;
		/// for example, heroes 3 and 7 are sent as a two-element list.
		/// </summary>
		public LogEventRequest_DEFENSE_WAVE_FINISH Set_HEROES( List<int> value )
		{
			request.AddNumberList("HEROES", value);
			return this;
		}
	}
	
	public class LogChallengeEventRequest_DEFENSE_WAVE_FINISH : GSTypedRequest<LogChallengeEventRequest_DEFENSE_WAVE_FINISH, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_DEFENSE_WAVE_FINISH() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "DEFENSE_WAVE_FINISH");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_DEFENSE_WAVE_FINISH SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	
		public LogChallengeEventRequest_DEFENSE_WAVE_FINISH Set_ID( long value )
		{
			request.AddNumber("ID", value);
			return this;
		}
	
		public LogChallengeEventRequest_DEFENSE_WAVE_FINISH Set_LVL( long value )
		{
			request.AddNumber("LVL", value);
			return this;
		}
	
		/// <summary>
		/// Here HEROES is added with AddObject, so callers must build a GSData rather than pass the
		/// list used by the plain class.
		/// </summary>
		public LogChallengeEventRequest_DEFENSE_WAVE_FINISH Set_HEROES( GSData value )
		{
			request.AddObject("HEROES", value);
			return this;
		}
	}
}
