/*
 * Builds typed requests for named server-side events. Each constructor passes a request type to
 * the base class and writes a fixed "eventKey" string into the inherited request data. The setters
 * add one named field each, and most of them return the same instance so calls can be chained.
 * Most keys come as a pair of classes: one uses the "LogEventRequest" type and is answered with
 * LogEventResponse. The other uses "LogChallengeEventRequest", adds a challengeInstanceId setter
 * and is answered with LogChallengeEventResponse. Each class's BuildResponse wraps the reply
 * object in the matching response type.
 */
namespace GameSparks.Api.Requests{
	using GameSparks.Core;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	
	/// <summary>
	/// Challenge-scoped builder for the FINISH_COMBAT key. The first type argument is the class
	/// itself, which lets the base type refer to this concrete builder. The second is the response
	/// type that BuildResponse returns.
	/// </summary>
	public class LogChallengeEventRequest_FINISH_COMBAT : GSTypedRequest<LogChallengeEventRequest_FINISH_COMBAT, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_FINISH_COMBAT() : 
				base("LogChallengeEventRequest")
		{
			// The event key is written before any setter runs, so every instance carries it even
			// if no other field is ever set.
			request.AddString("eventKey", "FINISH_COMBAT");
		}
		
		/// <summary>
		/// Attaches the request to one challenge instance; every LogChallengeEventRequest class in
		/// this namespace has this same setter with the same field name.
		/// </summary>
		public LogChallengeEventRequest_FINISH_COMBAT SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		/// <summary>
		/// The string literal, not the method name, is the key that gets written. Here the keys use
		/// mixed case ("TargetID", "Primary"), unlike the upper-case keys in the other classes, so
		/// renaming one changes the payload.
		/// </summary>
		public LogChallengeEventRequest_FINISH_COMBAT Set_TargetID( string value )
		{
			request.AddString("TargetID", value);
			return this;
		}
		public LogChallengeEventRequest_FINISH_COMBAT Set_Primary( string value )
		{
			request.AddString("Primary", value);
			return this;
		}
		public LogChallengeEventRequest_FINISH_COMBAT Set_Secondary( string value )
		{
			request.AddString("Secondary", value);
			return this;
		}
		public LogChallengeEventRequest_FINISH_COMBAT Set_AttackType( string value )
		{
			request.AddString("AttackType", value);
			return this;
		}
		/// <summary>
		/// Victory and Percent are taken as long and written as numbers, while the four fields
		/// above are strings.
		/// </summary>
		public LogChallengeEventRequest_FINISH_COMBAT Set_Victory( long value )
		{
			request.AddNumber("Victory", value);
			return this;
		}
		public LogChallengeEventRequest_FINISH_COMBAT Set_Percent( long value )
		{
			request.AddNumber("Percent", value);
			return this;
		}
		/// <summary>
		/// Adds a nested GSData object under "Heroes", not a flat list; the caller builds its
		/// contents.
		/// </summary>
		public LogChallengeEventRequest_FINISH_COMBAT Set_Heroes( GSData value )
		{
			request.AddObject("Heroes", value);
			return this;
		}
		/// <summary>
		/// Called with the server's reply; the explicit cast to GSData is what the
		/// LogChallengeEventResponse constructor takes.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
	}
	
	/// <summary>
	/// Non-challenge builder for FINISH_DUNGEON; its field types differ from the challenge twin
	/// below, so the two classes cannot be swapped without changing call sites.
	/// </summary>
	public class LogEventRequest_FINISH_DUNGEON : GSTypedRequest<LogEventRequest_FINISH_DUNGEON, LogEventResponse>
	{
		public LogEventRequest_FINISH_DUNGEON() : 
				base("LogEventRequest")
		{
			// Same key string as LogChallengeEventRequest_FINISH_DUNGEON; only the base request
			// type passed above tells the two apart.
			request.AddString("eventKey", "FINISH_DUNGEON");
		}
		public LogEventRequest_FINISH_DUNGEON Set_ID( string value )
		{
			request.AddString("ID", value);
			return this;
		}
		public LogEventRequest_FINISH_DUNGEON Set_PRIMARY( long value )
		{
			request.AddNumber("PRIMARY", value);
			return this;
		}
		public LogEventRequest_FINISH_DUNGEON Set_SECONDARY( long value )
		{
			request.AddNumber("SECONDARY", value);
			return this;
		}
		public LogEventRequest_FINISH_DUNGEON Set_SCORE( long value )
		{
			request.AddNumber("SCORE", value);
			return this;
		}
		/// <summary>
		/// HEROES is written as a list of ints through AddNumberList. The challenge variant writes
		/// the same key as a GSData object instead.
		/// </summary>
		public LogEventRequest_FINISH_DUNGEON Set_HEROES( System.Collections.Generic.List<int> value )
		{
			request.AddNumberList("HEROES", value);
			return this;
		}
		/// <summary>
		/// PERCENT takes a float here but a long in the challenge variant, so fractional values
		/// only survive in this class.
		/// </summary>
		public LogEventRequest_FINISH_DUNGEON Set_PERCENT( float value )
		{
			request.AddNumber("PERCENT", value);
			return this;
		}
		/// <summary>
		/// BOSS is a nested object supplied whole by the caller.
		/// </summary>
		public LogEventRequest_FINISH_DUNGEON Set_BOSS( GSData value )
		{
			request.AddObject("BOSS", value);
			return this;
		}
		/// <summary>
		/// DH uses the same number-list form as HEROES.
		/// </summary>
		public LogEventRequest_FINISH_DUNGEON Set_DH( System.Collections.Generic.List<int> value )
		{
			request.AddNumberList("DH", value);
			return this;
		}
		/// <summary>
		/// BLITZ and PROMO take int rather than the long used by the other numeric setters; values
		/// beyond the int range cannot be passed in.
		/// </summary>
		public LogEventRequest_FINISH_DUNGEON Set_BLITZ( int value )
		{
			request.AddNumber("BLITZ", value);
			return this;
		}
		public LogEventRequest_FINISH_DUNGEON Set_PROMO( int value )
		{
			request.AddNumber("PROMO", value);
			return this;
		}
		/// <summary>
		/// Wraps the reply as LogEventResponse, the response type named in this class's base type
		/// arguments.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	}
	
	/// <summary>
	/// Challenge twin of LogEventRequest_FINISH_DUNGEON with the same keys minus BOSS, DH, BLITZ
	/// and PROMO.
	/// </summary>
	public class LogChallengeEventRequest_FINISH_DUNGEON : GSTypedRequest<LogChallengeEventRequest_FINISH_DUNGEON, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_FINISH_DUNGEON() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "FINISH_DUNGEON");
		}
		
		public LogChallengeEventRequest_FINISH_DUNGEON SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		public LogChallengeEventRequest_FINISH_DUNGEON Set_ID( string value )
		{
			request.AddString("ID", value);
			return this;
		}
		public LogChallengeEventRequest_FINISH_DUNGEON Set_PRIMARY( long value )
		{
			request.AddNumber("PRIMARY", value);
			return this;
		}
		public LogChallengeEventRequest_FINISH_DUNGEON Set_SECONDARY( long value )
		{
			request.AddNumber("SECONDARY", value);
			return this;
		}
		public LogChallengeEventRequest_FINISH_DUNGEON Set_SCORE( long value )
		{
			request.AddNumber("SCORE", value);
			return this;
		}
		/// <summary>
		/// Unlike the non-challenge class, HEROES is sent as a GSData object rather than a number
		/// list.
		/// </summary>
		public LogChallengeEventRequest_FINISH_DUNGEON Set_HEROES( GSData value )
		{
			request.AddObject("HEROES", value);
			return this;
		}
		/// <summary>
		/// PERCENT is a long here, so a caller moving from the float version must round or scale
		/// first.
		/// </summary>
		public LogChallengeEventRequest_FINISH_DUNGEON Set_PERCENT( long value )
		{
			request.AddNumber("PERCENT", value);
			return this;
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
	}
	
	/// <summary>
	/// Builder for GAME_INIT with a single optional LANG field.
	/// </summary>
	public class LogEventRequest_GAME_INIT : GSTypedRequest<LogEventRequest_GAME_INIT, LogEventResponse>
	{
		public LogEventRequest_GAME_INIT() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "GAME_INIT");
		}
		
		/// <summary>
		/// Unlike the other setters here, this returns void, so a call chain has to stop at it. The
		/// key written is "LANG", the same key that Set_LANG in LogEventRequest_GAME_LOAD writes.
		/// </summary>
		public void SetLang( string lang )
		{
			request.AddString("LANG", lang);
		}
		
	
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	}
	/// <summary>
	/// Challenge variant of GAME_INIT; it has no LANG setter, so only the event key and challenge
	/// id can be sent.
	/// </summary>
	public class LogChallengeEventRequest_GAME_INIT : GSTypedRequest<LogChallengeEventRequest_GAME_INIT, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GAME_INIT() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "GAME_INIT");
		}
		
		public LogChallengeEventRequest_GAME_INIT SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
	}
	
	/// <summary>
	/// Builder for GAME_LOAD with a numeric WHA field and a string LANG field, both optional.
	/// </summary>
	public class LogEventRequest_GAME_LOAD : GSTypedRequest<LogEventRequest_GAME_LOAD, LogEventResponse>
	{
		public LogEventRequest_GAME_LOAD() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "GAME_LOAD");
		}
		/// <summary>
		/// WHA is written as a number from a long; its meaning is not visible here.
		/// </summary>
		public LogEventRequest_GAME_LOAD Set_WHA( long value )
		{
			request.AddNumber("WHA", value);
			return this;
		}
		/// <summary>
		/// Writes the same "LANG" key that SetLang in LogEventRequest_GAME_INIT writes, but this
		/// one returns the instance for chaining.
		/// </summary>
		public LogEventRequest_GAME_LOAD Set_LANG( string value )
		{
			request.AddString("LANG", value);
			return this;
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	}
	
	/// <summary>
	/// Challenge variant of GAME_LOAD carrying only the event key and challenge id; WHA and LANG
	/// have no setters here.
	/// </summary>
	public class LogChallengeEventRequest_GAME_LOAD : GSTypedRequest<LogChallengeEventRequest_GAME_LOAD, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GAME_LOAD() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "GAME_LOAD");
		}
		
		public LogChallengeEventRequest_GAME_LOAD SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
	}
	
	/// <summary>
	/// GAME_UPDATE carries no fields beyond its event key, so a new instance is complete as built.
	/// </summary>
	public class LogEventRequest_GAME_UPDATE : GSTypedRequest<LogEventRequest_GAME_UPDATE, LogEventResponse>
	{
		public LogEventRequest_GAME_UPDATE() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "GAME_UPDATE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	}
	/// <summary>
	/// Challenge variant of GAME_UPDATE; the challenge id is its only extra field.
	/// </summary>
	public class LogChallengeEventRequest_GAME_UPDATE : GSTypedRequest<LogChallengeEventRequest_GAME_UPDATE, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GAME_UPDATE() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "GAME_UPDATE");
		}
		
		public LogChallengeEventRequest_GAME_UPDATE SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
	}
	
	/// <summary>
	/// Builder for GENERATOR_EXIST_RESOURCES with one numeric ID.
	/// </summary>
	public class LogEventRequest_GENERATOR_EXIST_RESOURCES : GSTypedRequest<LogEventRequest_GENERATOR_EXIST_RESOURCES, LogEventResponse>
	{
		public LogEventRequest_GENERATOR_EXIST_RESOURCES() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "GENERATOR_EXIST_RESOURCES");
		}
		/// <summary>
		/// ID is a long number here, while the guild classes below send ID as a string. The type
		/// follows each key, not a shared rule.
		/// </summary>
		public LogEventRequest_GENERATOR_EXIST_RESOURCES Set_ID( long value )
		{
			request.AddNumber("ID", value);
			return this;
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	}
	
	/// <summary>
	/// Challenge variant of GENERATOR_EXIST_RESOURCES with the same numeric ID.
	/// </summary>
	public class LogChallengeEventRequest_GENERATOR_EXIST_RESOURCES : GSTypedRequest<LogChallengeEventRequest_GENERATOR_EXIST_RESOURCES, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GENERATOR_EXIST_RESOURCES() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "GENERATOR_EXIST_RESOURCES");
		}
		
		public LogChallengeEventRequest_GENERATOR_EXIST_RESOURCES SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		/// <summary>
		/// Same key and type as the non-challenge Set_ID, so values can pass between the two
		/// classes unchanged.
		/// </summary>
		public LogChallengeEventRequest_GENERATOR_EXIST_RESOURCES Set_ID( long value )
		{
			request.AddNumber("ID", value);
			return this;
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
	}
	
	/// <summary>
	/// Builder for GET_METADATA whose only field is a list of key strings.
	/// </summary>
	public class LogEventRequest_GET_METADATA : GSTypedRequest<LogEventRequest_GET_METADATA, LogEventResponse>
	{
		public LogEventRequest_GET_METADATA() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_METADATA");
		}
		/// <summary>
		/// KEYS is written with AddStringList. An empty list is still handed to AddStringList, and
		/// what it then writes is up to that method.
		/// </summary>
		public LogEventRequest_GET_METADATA Set_KEYS( System.Collections.Generic.List<string> value )
		{
			request.AddStringList("KEYS", value);
			return this;
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	}
	
	/// <summary>
	/// Challenge variant of GET_METADATA; its KEYS field has a different shape from the
	/// non-challenge class.
	/// </summary>
	public class LogChallengeEventRequest_GET_METADATA : GSTypedRequest<LogChallengeEventRequest_GET_METADATA, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GET_METADATA() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "GET_METADATA");
		}
		
		public LogChallengeEventRequest_GET_METADATA SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		/// <summary>
		/// KEYS is taken as a GSData object here rather than a string list, so callers of the two
		/// classes build it differently.
		/// </summary>
		public LogChallengeEventRequest_GET_METADATA Set_KEYS( GSData value )
		{
			request.AddObject("KEYS", value);
			return this;
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
	}
	
	/// <summary>
	/// GET_NICK sends only its event key; any data comes back through LogEventResponse.
	/// </summary>
	public class LogEventRequest_GET_NICK : GSTypedRequest<LogEventRequest_GET_NICK, LogEventResponse>
	{
		public LogEventRequest_GET_NICK() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_NICK");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	}
	/// <summary>
	/// Challenge variant of GET_NICK with only the challenge id added.
	/// </summary>
	public class LogChallengeEventRequest_GET_NICK : GSTypedRequest<LogChallengeEventRequest_GET_NICK, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GET_NICK() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "GET_NICK");
		}
		
		public LogChallengeEventRequest_GET_NICK SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
	}
	
	/// <summary>
	/// GET_RANDOM_UID has no setters; constructing it is all the preparation it needs.
	/// </summary>
	public class LogEventRequest_GET_RANDOM_UID : GSTypedRequest<LogEventRequest_GET_RANDOM_UID, LogEventResponse>
	{
		public LogEventRequest_GET_RANDOM_UID() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_RANDOM_UID");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	}
	/// <summary>
	/// Challenge variant of GET_RANDOM_UID; the challenge id is its only extra field.
	/// </summary>
	public class LogChallengeEventRequest_GET_RANDOM_UID : GSTypedRequest<LogChallengeEventRequest_GET_RANDOM_UID, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GET_RANDOM_UID() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "GET_RANDOM_UID");
		}
		
		public LogChallengeEventRequest_GET_RANDOM_UID SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
	}
	
	/// <summary>
	/// GET_VERSION sends only its event key.
	/// </summary>
	public class LogEventRequest_GET_VERSION : GSTypedRequest<LogEventRequest_GET_VERSION, LogEventResponse>
	{
		public LogEventRequest_GET_VERSION() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_VERSION");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	}
	/// <summary>
	/// Challenge variant of GET_VERSION with only the challenge id added.
	/// </summary>
	public class LogChallengeEventRequest_GET_VERSION : GSTypedRequest<LogChallengeEventRequest_GET_VERSION, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GET_VERSION() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "GET_VERSION");
		}
		
		public LogChallengeEventRequest_GET_VERSION SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
	}
	
	/// <summary>
	/// Builder for GUILD_ACC_APP with one string ID.
	/// </summary>
	public class LogEventRequest_GUILD_ACC_APP : GSTypedRequest<LogEventRequest_GUILD_ACC_APP, LogEventResponse>
	{
		public LogEventRequest_GUILD_ACC_APP() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "GUILD_ACC_APP");
		}
		/// <summary>
		/// ID is a string for this key, unlike the numeric ID of GENERATOR_EXIST_RESOURCES and
		/// GUILD_DONATE_UNIT.
		/// </summary>
		public LogEventRequest_GUILD_ACC_APP Set_ID( string value )
		{
			request.AddString("ID", value);
			return this;
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	}
	
	/// <summary>
	/// Challenge variant of GUILD_ACC_APP; it writes the same string ID key.
	/// </summary>
	public class LogChallengeEventRequest_GUILD_ACC_APP : GSTypedRequest<LogChallengeEventRequest_GUILD_ACC_APP, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GUILD_ACC_APP() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "GUILD_ACC_APP");
		}
		
		public LogChallengeEventRequest_GUILD_ACC_APP SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		public LogChallengeEventRequest_GUILD_ACC_APP Set_ID( string value )
		{
			request.AddString("ID", value);
			return this;
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
	}
	
	/// <summary>
	/// Builder for GUILD_CHAT whose payload is a single MSG string.
	/// </summary>
	public class LogEventRequest_GUILD_CHAT : GSTypedRequest<LogEventRequest_GUILD_CHAT, LogEventResponse>
	{
		public LogEventRequest_GUILD_CHAT() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "GUILD_CHAT");
		}
		/// <summary>
		/// The text is passed to AddString as given; nothing here limits its length or content.
		/// </summary>
		public LogEventRequest_GUILD_CHAT Set_MSG( string value )
		{
			request.AddString("MSG", value);
			return this;
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	}
	
	/// <summary>
	/// Challenge variant of GUILD_CHAT with the same MSG field.
	/// </summary>
	public class LogChallengeEventRequest_GUILD_CHAT : GSTypedRequest<LogChallengeEventRequest_GUILD_CHAT, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GUILD_CHAT() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "GUILD_CHAT");
		}
		
		public LogChallengeEventRequest_GUILD_CHAT SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		public LogChallengeEventRequest_GUILD_CHAT Set_MSG( string value )
		{
			request.AddString("MSG", value);
			return this;
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
	}
	
	/// <summary>
	/// GUILD_CHAT_PULL sends only its event key, with no message text or other fields.
	/// </summary>
	public class LogEventRequest_GUILD_CHAT_PULL : GSTypedRequest<LogEventRequest_GUILD_CHAT_PULL, LogEventResponse>
	{
		public LogEventRequest_GUILD_CHAT_PULL() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "GUILD_CHAT_PULL");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	}
	/// <summary>
	/// Challenge variant of GUILD_CHAT_PULL with only the challenge id added.
	/// </summary>
	public class LogChallengeEventRequest_GUILD_CHAT_PULL : GSTypedRequest<LogChallengeEventRequest_GUILD_CHAT_PULL, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GUILD_CHAT_PULL() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "GUILD_CHAT_PULL");
		}
		
		public LogChallengeEventRequest_GUILD_CHAT_PULL SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
	}
	
	/// <summary>
	/// Builder for GUILD_CREATE with a string NAME and a numeric PREMIUM field.
	/// </summary>
	public class LogEventRequest_GUILD_CREATE : GSTypedRequest<LogEventRequest_GUILD_CREATE, LogEventResponse>
	{
		public LogEventRequest_GUILD_CREATE() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "GUILD_CREATE");
		}
		public LogEventRequest_GUILD_CREATE Set_NAME( string value )
		{
			request.AddString("NAME", value);
			return this;
		}
		/// <summary>
		/// PREMIUM is a long number; NAME and PREMIUM are independent, and either may be left
		/// unset.
		/// </summary>
		public LogEventRequest_GUILD_CREATE Set_PREMIUM( long value )
		{
			request.AddNumber("PREMIUM", value);
			return this;
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	}
	
	/// <summary>
	/// Challenge variant of GUILD_CREATE with the same two fields and types.
	/// </summary>
	public class LogChallengeEventRequest_GUILD_CREATE : GSTypedRequest<LogChallengeEventRequest_GUILD_CREATE, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GUILD_CREATE() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "GUILD_CREATE");
		}
		
		public LogChallengeEventRequest_GUILD_CREATE SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		public LogChallengeEventRequest_GUILD_CREATE Set_NAME( string value )
		{
			request.AddString("NAME", value);
			return this;
		}
		public LogChallengeEventRequest_GUILD_CREATE Set_PREMIUM( long value )
		{
			request.AddNumber("PREMIUM", value);
			return this;
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
	}
	
	/// <summary>
	/// Builder for GUILD_DEC_APP; it has the same shape as GUILD_ACC_APP and differs only in its
	/// event key.
	/// </summary>
	public class LogEventRequest_GUILD_DEC_APP : GSTypedRequest<LogEventRequest_GUILD_DEC_APP, LogEventResponse>
	{
		public LogEventRequest_GUILD_DEC_APP() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "GUILD_DEC_APP");
		}
		public LogEventRequest_GUILD_DEC_APP Set_ID( string value )
		{
			request.AddString("ID", value);
			return this;
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	}
	
	/// <summary>
	/// Challenge variant of GUILD_DEC_APP with the same string ID.
	/// </summary>
	public class LogChallengeEventRequest_GUILD_DEC_APP : GSTypedRequest<LogChallengeEventRequest_GUILD_DEC_APP, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GUILD_DEC_APP() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "GUILD_DEC_APP");
		}
		
		public LogChallengeEventRequest_GUILD_DEC_APP SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		public LogChallengeEventRequest_GUILD_DEC_APP Set_ID( string value )
		{
			request.AddString("ID", value);
			return this;
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
	}
	
	/// <summary>
	/// Builder for GUILD_DEMOTE with one string ID.
	/// </summary>
	public class LogEventRequest_GUILD_DEMOTE : GSTypedRequest<LogEventRequest_GUILD_DEMOTE, LogEventResponse>
	{
		public LogEventRequest_GUILD_DEMOTE() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "GUILD_DEMOTE");
		}
		public LogEventRequest_GUILD_DEMOTE Set_ID( string value )
		{
			request.AddString("ID", value);
			return this;
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	}
	
	/// <summary>
	/// Challenge variant of GUILD_DEMOTE with the same string ID.
	/// </summary>
	public class LogChallengeEventRequest_GUILD_DEMOTE : GSTypedRequest<LogChallengeEventRequest_GUILD_DEMOTE, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GUILD_DEMOTE() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "GUILD_DEMOTE");
		}
		
		public LogChallengeEventRequest_GUILD_DEMOTE SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		public LogChallengeEventRequest_GUILD_DEMOTE Set_ID( string value )
		{
			request.AddString("ID", value);
			return this;
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
	}
	
	/// <summary>
	/// Builder for GUILD_DONATE_UNIT, which has two fields of different types.
	/// </summary>
	public class LogEventRequest_GUILD_DONATE_UNIT : GSTypedRequest<LogEventRequest_GUILD_DONATE_UNIT, LogEventResponse>
	{
		public LogEventRequest_GUILD_DONATE_UNIT() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "GUILD_DONATE_UNIT");
		}
		/// <summary>
		/// Here ID is a long number, while the player is named by the separate PLAYER_ID string
		/// field.
		/// </summary>
		public LogEventRequest_GUILD_DONATE_UNIT Set_ID( long value )
		{
			request.AddNumber("ID", value);
			return this;
		}
		/// <summary>
		/// PLAYER_ID is a string, so it is not interchangeable with the numeric ID above.
		/// </summary>
		public LogEventRequest_GUILD_DONATE_UNIT Set_PLAYER_ID( string value )
		{
			request.AddString("PLAYER_ID", value);
			return this;
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	}
	
	/// <summary>
	/// Challenge variant of GUILD_DONATE_UNIT with the same field names and types.
	/// </summary>
	public class LogChallengeEventRequest_GUILD_DONATE_UNIT : GSTypedRequest<LogChallengeEventRequest_GUILD_DONATE_UNIT, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GUILD_DONATE_UNIT() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "GUILD_DONATE_UNIT");
		}
		
		public LogChallengeEventRequest_GUILD_DONATE_UNIT SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		public LogChallengeEventRequest_GUILD_DONATE_UNIT Set_ID( long value )
		{
			request.AddNumber("ID", value);
			return this;
		}
		public LogChallengeEventRequest_GUILD_DONATE_UNIT Set_PLAYER_ID( string value )
		{
			request.AddString("PLAYER_ID", value);
			return this;
		}
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
	}
	
	/// <summary>
	/// Builder for GUILD_EDIT with two strings and two numbers. No challenge variant of this key is
	/// defined here.
	/// </summary>
	public class LogEventRequest_GUILD_EDIT : GSTypedRequest<LogEventRequest_GUILD_EDIT, LogEventResponse>
	{
		public LogEventRequest_GUILD_EDIT() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "GUILD_EDIT");
		}
		/// <summary>
		/// MSG uses the same key name as GUILD_CHAT's text field, but it belongs to a different
		/// event key.
		/// </summary>
		public LogEventRequest_GUILD_EDIT Set_MSG( string value )
		{
			request.AddString("MSG", value);
			return this;
		}
		public LogEventRequest_GUILD_EDIT Set_NAME( string value )
		{
			request.AddString("NAME", value);
			return this;
		}
		/// <summary>
		/// MIGHT and REC are both written as numbers from longs; each is optional and independent.
		/// </summary>
		public LogEventRequest_GUILD_EDIT Set_MIGHT( long value )
		{
			request.AddNumber("MIGHT", value);
			return this;
		}
		public LogEventRequest_GUILD_EDIT Set_REC( long value )
		{
			request.AddNumber("REC", value);
			return this;
		}
		/// <summary>
		/// Wraps the reply as LogEventResponse, as every LogEventRequest class here does.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	}
}
