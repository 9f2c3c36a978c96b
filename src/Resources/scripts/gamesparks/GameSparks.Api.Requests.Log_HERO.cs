/*
 * Builds typed requests for hero events using the same pattern as the guild requests. Each
 * constructor fixes the request type and eventKey, each setter adds a named field to the inherited
 * request and returns the instance for chaining, and BuildResponse wraps the reply as
 * LogEventResponse or LogChallengeEventResponse. The plain and challenge variants of an event do
 * not always share a field layout. The experience events take separate S, M, L and XL counts in
 * the plain form but a single BOTTLES object in the challenge form, so switching between the two
 * forms means rebuilding the payload.
 */
namespace GameSparks.Api.Requests{
		using GameSparks.Core;
		using GameSparks.Api.Requests;
		using GameSparks.Api.Responses;
		using GameSparks.Api.Messages;
	/// <summary>
	/// HERO_CAP_INCREASE has no attributes, so the request carries only its eventKey.
	/// </summary>
	public class LogEventRequest_HERO_CAP_INCREASE : GSTypedRequest<LogEventRequest_HERO_CAP_INCREASE,LogEventResponse>
	{
		public LogEventRequest_HERO_CAP_INCREASE() : base("LogEventRequest"){ 
			request.AddString("eventKey", "HERO_CAP_INCREASE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}
	}
}
namespace GameSparks.Api.Requests{
		using GameSparks.Core;
		using GameSparks.Api.Requests;
		using GameSparks.Api.Responses;
		using GameSparks.Api.Messages;
	/// <summary>
	/// Challenge form of HERO_CAP_INCREASE. Its only addition is challengeInstanceId.
	/// </summary>
	public class LogChallengeEventRequest_HERO_CAP_INCREASE : GSTypedRequest<LogChallengeEventRequest_HERO_CAP_INCREASE,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_HERO_CAP_INCREASE() : base("LogChallengeEventRequest"){ 
			request.AddString("eventKey", "HERO_CAP_INCREASE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData) response);
		}

		public LogChallengeEventRequest_HERO_CAP_INCREASE SetChallengeInstanceId(string challengeInstanceId){
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

	}
}
namespace GameSparks.Api.Requests{
		using GameSparks.Core;
		using GameSparks.Api.Requests;
		using GameSparks.Api.Responses;
		using GameSparks.Api.Messages;
	/// <summary>
	/// Plain HERO_CONSUME_HERO_EXP takes a numeric hero ID and four separate numeric counts: S, M,
	/// L and XL.
	/// </summary>
	public class LogEventRequest_HERO_CONSUME_HERO_EXP : GSTypedRequest<LogEventRequest_HERO_CONSUME_HERO_EXP,LogEventResponse>
	{
		public LogEventRequest_HERO_CONSUME_HERO_EXP() : base("LogEventRequest"){ 
			request.AddString("eventKey", "HERO_CONSUME_HERO_EXP");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		/// <summary>
		/// Unlike the guild events, ID here is a long sent through AddNumber, not a string.
		/// </summary>
		public LogEventRequest_HERO_CONSUME_HERO_EXP Set_ID( long value )
		{
			request.AddNumber("ID", value );
			return this;
		}
		/// <summary>
		/// S, M, L and XL are independent fields. Each is added only if its setter is called, so
		/// unset sizes are absent from the request rather than zero.
		/// </summary>
		public LogEventRequest_HERO_CONSUME_HERO_EXP Set_S( long value )
		{
			request.AddNumber("S", value );
			return this;
		}
		public LogEventRequest_HERO_CONSUME_HERO_EXP Set_M( long value )
		{
			request.AddNumber("M", value );
			return this;
		}
		public LogEventRequest_HERO_CONSUME_HERO_EXP Set_L( long value )
		{
			request.AddNumber("L", value );
			return this;
		}
		public LogEventRequest_HERO_CONSUME_HERO_EXP Set_XL( long value )
		{
			request.AddNumber("XL", value );
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
		using GameSparks.Core;
		using GameSparks.Api.Requests;
		using GameSparks.Api.Responses;
		using GameSparks.Api.Messages;
	/// <summary>
	/// Challenge form of HERO_CONSUME_HERO_EXP. It keeps the numeric ID but replaces the four
	/// counts with one BOTTLES object.
	/// </summary>
	public class LogChallengeEventRequest_HERO_CONSUME_HERO_EXP : GSTypedRequest<LogChallengeEventRequest_HERO_CONSUME_HERO_EXP,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_HERO_CONSUME_HERO_EXP() : base("LogChallengeEventRequest"){ 
			request.AddString("eventKey", "HERO_CONSUME_HERO_EXP");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData) response);
		}

		public LogChallengeEventRequest_HERO_CONSUME_HERO_EXP SetChallengeInstanceId(string challengeInstanceId){
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_HERO_CONSUME_HERO_EXP Set_ID( long value )
		{
			request.AddNumber("ID", value );
			return this;
		}
		/// <summary>
		/// BOTTLES is passed as a GSData object through AddObject. The caller builds its inner
		/// keys; this class adds none.
		/// </summary>
		public LogChallengeEventRequest_HERO_CONSUME_HERO_EXP Set_BOTTLES( GSData value)
		{
			request.AddObject("BOTTLES", value );
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
		using GameSparks.Core;
		using GameSparks.Api.Requests;
		using GameSparks.Api.Responses;
		using GameSparks.Api.Messages;
	/// <summary>
	/// Plain HERO_CONSUME_SKILL_EXP takes the same ID and S, M, L, XL counts, plus a hero list and
	/// an H_I object.
	/// </summary>
	public class LogEventRequest_HERO_CONSUME_SKILL_EXP : GSTypedRequest<LogEventRequest_HERO_CONSUME_SKILL_EXP,LogEventResponse>
	{
		public LogEventRequest_HERO_CONSUME_SKILL_EXP() : base("LogEventRequest"){ 
			request.AddString("eventKey", "HERO_CONSUME_SKILL_EXP");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		public LogEventRequest_HERO_CONSUME_SKILL_EXP Set_ID( long value )
		{
			request.AddNumber("ID", value );
			return this;
		}
		public LogEventRequest_HERO_CONSUME_SKILL_EXP Set_S( long value )
		{
			request.AddNumber("S", value );
			return this;
		}
		public LogEventRequest_HERO_CONSUME_SKILL_EXP Set_M( long value )
		{
			request.AddNumber("M", value );
			return this;
		}
		public LogEventRequest_HERO_CONSUME_SKILL_EXP Set_L( long value )
		{
			request.AddNumber("L", value );
			return this;
		}
		public LogEventRequest_HERO_CONSUME_SKILL_EXP Set_XL( long value )
		{
			request.AddNumber("XL", value );
			return this;
		}
		/// <summary>
		/// HEROES is written with AddNumberList from a List&lt;int&gt;. The challenge form below
		/// sends HEROES as a GSData object instead, so the same key carries a different shape.
		/// </summary>
		public LogEventRequest_HERO_CONSUME_SKILL_EXP Set_HEROES(System.Collections.Generic.List<int> value)
		{
			request.AddNumberList("HEROES", value );
			return this;
		}
		/// <summary>
		/// H_I is an opaque GSData object; whatever structure the caller puts in it is added as is.
		/// </summary>
		public LogEventRequest_HERO_CONSUME_SKILL_EXP Set_H_I( GSData value)
		{
			request.AddObject("H_I", value );
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
		using GameSparks.Core;
		using GameSparks.Api.Requests;
		using GameSparks.Api.Responses;
		using GameSparks.Api.Messages;
	/// <summary>
	/// Challenge form of HERO_CONSUME_SKILL_EXP, with ID, BOTTLES and HEROES as objects rather than
	/// counts and a list.
	/// </summary>
	public class LogChallengeEventRequest_HERO_CONSUME_SKILL_EXP : GSTypedRequest<LogChallengeEventRequest_HERO_CONSUME_SKILL_EXP,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_HERO_CONSUME_SKILL_EXP() : base("LogChallengeEventRequest"){ 
			request.AddString("eventKey", "HERO_CONSUME_SKILL_EXP");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData) response);
		}

		public LogChallengeEventRequest_HERO_CONSUME_SKILL_EXP SetChallengeInstanceId(string challengeInstanceId){
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_HERO_CONSUME_SKILL_EXP Set_ID( long value )
		{
			request.AddNumber("ID", value );
			return this;
		}
		public LogChallengeEventRequest_HERO_CONSUME_SKILL_EXP Set_BOTTLES( GSData value)
		{
			request.AddObject("BOTTLES", value );
			return this;
		}
		/// <summary>
		/// HEROES is an object here, not the number list used by the plain variant, so callers must
		/// build a GSData for it.
		/// </summary>
		public LogChallengeEventRequest_HERO_CONSUME_SKILL_EXP Set_HEROES( GSData value)
		{
			request.AddObject("HEROES", value );
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
		using GameSparks.Core;
		using GameSparks.Api.Requests;
		using GameSparks.Api.Responses;
		using GameSparks.Api.Messages;
	/// <summary>
	/// HERO_DEATH pairs a numeric hero ID with a string PLAYER.
	/// </summary>
	public class LogEventRequest_HERO_DEATH : GSTypedRequest<LogEventRequest_HERO_DEATH,LogEventResponse>
	{
		public LogEventRequest_HERO_DEATH() : base("LogEventRequest"){ 
			request.AddString("eventKey", "HERO_DEATH");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		/// <summary>
		/// ID is numeric, while PLAYER below is text, so the two identifiers use different field
		/// types.
		/// </summary>
		public LogEventRequest_HERO_DEATH Set_ID( long value )
		{
			request.AddNumber("ID", value );
			return this;
		}
		public LogEventRequest_HERO_DEATH Set_PLAYER( string value )
		{
			request.AddString("PLAYER", value );
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
		using GameSparks.Core;
		using GameSparks.Api.Requests;
		using GameSparks.Api.Responses;
		using GameSparks.Api.Messages;
	/// <summary>
	/// Challenge form of HERO_DEATH. It has the same ID and PLAYER fields plus challengeInstanceId.
	/// </summary>
	public class LogChallengeEventRequest_HERO_DEATH : GSTypedRequest<LogChallengeEventRequest_HERO_DEATH,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_HERO_DEATH() : base("LogChallengeEventRequest"){ 
			request.AddString("eventKey", "HERO_DEATH");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData) response);
		}

		public LogChallengeEventRequest_HERO_DEATH SetChallengeInstanceId(string challengeInstanceId){
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_HERO_DEATH Set_ID( long value )
		{
			request.AddNumber("ID", value );
			return this;
		}
		public LogChallengeEventRequest_HERO_DEATH Set_PLAYER( string value )
		{
			request.AddString("PLAYER", value );
			return this;
		}
	}
}
