/*
 * Builds requests that log DEV_BUILDINGS with a numeric ID, a string COMMAND and a GSData PARAMS
 * object, in plain and challenge forms. The constructor fixes eventKey. The three setters, plus
 * SetChallengeInstanceId in the challenge class, each add one key to the shared request data and
 * return this, so they chain in any order before sending.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_DEV_BUILDINGS : GSTypedRequest<LogEventRequest_DEV_BUILDINGS, LogEventResponse>
	{
		public LogEventRequest_DEV_BUILDINGS() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "DEV_BUILDINGS");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	
		public LogEventRequest_DEV_BUILDINGS Set_ID( long value )
		{
			request.AddNumber("ID", value);
			return this;
		}
	
		public LogEventRequest_DEV_BUILDINGS Set_COMMAND( string value )
		{
			request.AddString("COMMAND", value);
			return this;
		}
	
		/// <summary>
		/// Adds PARAMS via AddObject, so whatever structure the caller builds into the GSData is
		/// nested under that single key.
		/// </summary>
		public LogEventRequest_DEV_BUILDINGS Set_PARAMS( GSData value )
		{
			request.AddObject("PARAMS", value);
			return this;
		}
	}
	
	public class LogChallengeEventRequest_DEV_BUILDINGS : GSTypedRequest<LogChallengeEventRequest_DEV_BUILDINGS, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_DEV_BUILDINGS() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "DEV_BUILDINGS");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_DEV_BUILDINGS SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	
		public LogChallengeEventRequest_DEV_BUILDINGS Set_ID( long value )
		{
			request.AddNumber("ID", value);
			return this;
		}
	
		public LogChallengeEventRequest_DEV_BUILDINGS Set_COMMAND( string value )
		{
			request.AddString("COMMAND", value);
			return this;
		}
	
		/// <summary>
		/// Mirrors the plain Set_PARAMS; both classes nest the object under the same key.
		/// </summary>
		public LogChallengeEventRequest_DEV_BUILDINGS Set_PARAMS( GSData value )
		{
			request.AddObject("PARAMS", value);
			return this;
		}
	}
}
