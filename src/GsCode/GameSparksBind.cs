/*
 * Builds typed GameSparks log-event requests. Each class is bound to one fixed event key and to
 * either the plain LogEventRequest or the challenge-scoped LogChallengeEventRequest, and every key
 * except PULL_PATTERNS has both forms. The constructor writes eventKey into the inherited request
 * data. Fluent setters then add named attributes to that same data and return the instance so
 * calls chain, e.g. new LogEventRequest_HERO_TALENT_ROLL().Set_HERO_ID(7).Set_USE_BOTTLE(1). When
 * a reply comes back, the base class calls BuildResponse, which casts the raw object to GSData and
 * wraps it in the response type named by the generic argument. Attribute key strings and value
 * types are what the request carries, so they must stay exactly as written.
 */
using System;
using System.Collections.Generic;
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests
{
	/// <summary>
	/// Plain event request for HERO_DUNGEON_WIN with three attributes: a list of hero numbers, a
	/// fractional PERCENT and a string ID. The second generic argument ties its reply to
	/// LogEventResponse.
	/// </summary>
	public class LogEventRequest_HERO_DUNGEON_WIN : GSTypedRequest<LogEventRequest_HERO_DUNGEON_WIN, LogEventResponse>
	{
		public LogEventRequest_HERO_DUNGEON_WIN() : 
				base("LogEventRequest")
		{
			// The key is written before any setter can run, so an instance sent with no attributes
			// set still names this event; the setters only add keys beside it in the same request
			// object.
			request.AddString("eventKey", "HERO_DUNGEON_WIN");
		}
		
		/// <summary>
		/// Only the base class can call this protected override, and it does so with the raw reply;
		/// the cast to GSData lets LogEventResponse wrap it so callers receive the typed response
		/// declared in the class header.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		/// <summary>
		/// AddNumberList is reached through a cast of the inherited request to GSRequestData and
		/// sends the ints as one number list under HEROES; returning this lets the next setter
		/// chain on the same instance.
		/// </summary>
		public LogEventRequest_HERO_DUNGEON_WIN Set_HEROES( List<int> value )
		{
			((GSRequestData)request).AddNumberList("HEROES", value );
			return this;
		}

		/// <summary>
		/// The float goes through the same GSRequestData cast, so PERCENT keeps its fractional part
		/// here, e.g. 0.75f is sent as 0.75.
		/// </summary>
		public LogEventRequest_HERO_DUNGEON_WIN Set_PERCENT( System.Single value )
		{
			((GSRequestData)request).AddNumber("PERCENT", value );
			return this;
		}

		public LogEventRequest_HERO_DUNGEON_WIN Set_ID( System.String value )
		{
			request.AddString("ID", value );
			return this;
		}
	}
	
	/// <summary>
	/// Challenge-scoped form of HERO_DUNGEON_WIN: same event key, but it is built on
	/// LogChallengeEventRequest and replies with LogChallengeEventResponse, and its attribute types
	/// differ from the plain form.
	/// </summary>
	public class LogChallengeEventRequest_HERO_DUNGEON_WIN : GSTypedRequest<LogChallengeEventRequest_HERO_DUNGEON_WIN, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_HERO_DUNGEON_WIN() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "HERO_DUNGEON_WIN");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		/// <summary>
		/// Adds challengeInstanceId beside the event key; it is the one setter that every challenge
		/// class has and no plain class has.
		/// </summary>
		public LogChallengeEventRequest_HERO_DUNGEON_WIN SetChallengeInstanceId( String challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		/// <summary>
		/// Unlike the plain form's number list, HEROES here is sent as a nested GSData object, so
		/// callers build that object themselves before passing it.
		/// </summary>
		public LogChallengeEventRequest_HERO_DUNGEON_WIN Set_HEROES( GSData value )
		{
			request.AddObject("HEROES", value );
			return this;
		}

		/// <summary>
		/// PERCENT is a 64-bit whole number here, while the plain form takes a float; a value like
		/// 0.75 cannot be passed through this setter.
		/// </summary>
		public LogChallengeEventRequest_HERO_DUNGEON_WIN Set_PERCENT( System.Int64 value )
		{
			request.AddNumber("PERCENT", value );
			return this;
		}

		public LogChallengeEventRequest_HERO_DUNGEON_WIN Set_ID( System.String value )
		{
			request.AddString("ID", value );
			return this;
		}
	}

	/// <summary>
	/// Plain HEROES_LOAD request with no setters, so the only field it sends is the event key.
	/// </summary>
	public class LogEventRequest_HEROES_LOAD : GSTypedRequest<LogEventRequest_HEROES_LOAD, LogEventResponse>
	{
		public LogEventRequest_HEROES_LOAD() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "HEROES_LOAD");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

	}
	
	/// <summary>
	/// Challenge HEROES_LOAD request; besides the event key it can carry only challengeInstanceId.
	/// </summary>
	public class LogChallengeEventRequest_HEROES_LOAD : GSTypedRequest<LogChallengeEventRequest_HEROES_LOAD, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_HEROES_LOAD() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "HEROES_LOAD");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_HEROES_LOAD SetChallengeInstanceId( String challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
	}

	/// <summary>
	/// Plain HERO_RESURRECT request with a single numeric ID, unlike the string ID used by the
	/// dungeon-win and pattern events.
	/// </summary>
	public class LogEventRequest_HERO_RESURRECT : GSTypedRequest<LogEventRequest_HERO_RESURRECT, LogEventResponse>
	{
		public LogEventRequest_HERO_RESURRECT() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "HERO_RESURRECT");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		/// <summary>
		/// AddNumber is called on the request directly here, with no GSRequestData cast as in the
		/// dungeon-win setters; the Int64 is stored under ID.
		/// </summary>
		public LogEventRequest_HERO_RESURRECT Set_ID( System.Int64 value )
		{
			request.AddNumber("ID", value );
			return this;
		}
	}
	
	/// <summary>
	/// Challenge HERO_RESURRECT request: the numeric ID plus challengeInstanceId.
	/// </summary>
	public class LogChallengeEventRequest_HERO_RESURRECT : GSTypedRequest<LogChallengeEventRequest_HERO_RESURRECT, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_HERO_RESURRECT() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "HERO_RESURRECT");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_HERO_RESURRECT SetChallengeInstanceId( String challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_HERO_RESURRECT Set_ID( System.Int64 value )
		{
			request.AddNumber("ID", value );
			return this;
		}
	}

	/// <summary>
	/// Plain HERO_SET_PLATFORM_ID request carrying two Int64 attributes, HERO_ID and PLATFORM_ID.
	/// Setting one does not touch the other, and either may be left unset.
	/// </summary>
	public class LogEventRequest_HERO_SET_PLATFORM_ID : GSTypedRequest<LogEventRequest_HERO_SET_PLATFORM_ID, LogEventResponse>
	{
		public LogEventRequest_HERO_SET_PLATFORM_ID() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "HERO_SET_PLATFORM_ID");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		public LogEventRequest_HERO_SET_PLATFORM_ID Set_HERO_ID( System.Int64 value )
		{
			request.AddNumber("HERO_ID", value );
			return this;
		}

		public LogEventRequest_HERO_SET_PLATFORM_ID Set_PLATFORM_ID( System.Int64 value )
		{
			request.AddNumber("PLATFORM_ID", value );
			return this;
		}
	}
	
	/// <summary>
	/// Challenge HERO_SET_PLATFORM_ID request with the same two numeric keys as the plain form plus
	/// challengeInstanceId.
	/// </summary>
	public class LogChallengeEventRequest_HERO_SET_PLATFORM_ID : GSTypedRequest<LogChallengeEventRequest_HERO_SET_PLATFORM_ID, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_HERO_SET_PLATFORM_ID() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "HERO_SET_PLATFORM_ID");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_HERO_SET_PLATFORM_ID SetChallengeInstanceId( String challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_HERO_SET_PLATFORM_ID Set_HERO_ID( System.Int64 value )
		{
			request.AddNumber("HERO_ID", value );
			return this;
		}

		public LogChallengeEventRequest_HERO_SET_PLATFORM_ID Set_PLATFORM_ID( System.Int64 value )
		{
			request.AddNumber("PLATFORM_ID", value );
			return this;
		}
	}

	/// <summary>
	/// Plain HERO_SET_STOREXP request; its attributes are HERO_ID and STORE_XP, both 64-bit
	/// numbers.
	/// </summary>
	public class LogEventRequest_HERO_SET_STOREXP : GSTypedRequest<LogEventRequest_HERO_SET_STOREXP, LogEventResponse>
	{
		public LogEventRequest_HERO_SET_STOREXP() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "HERO_SET_STOREXP");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		public LogEventRequest_HERO_SET_STOREXP Set_HERO_ID( System.Int64 value )
		{
			request.AddNumber("HERO_ID", value );
			return this;
		}

		/// <summary>
		/// The attribute key has an underscore, STORE_XP, while the event key HERO_SET_STOREXP has
		/// none; the two strings are independent and must each keep their own spelling.
		/// </summary>
		public LogEventRequest_HERO_SET_STOREXP Set_STORE_XP( System.Int64 value )
		{
			request.AddNumber("STORE_XP", value );
			return this;
		}
	}
	
	/// <summary>
	/// Challenge HERO_SET_STOREXP request: HERO_ID and STORE_XP plus challengeInstanceId.
	/// </summary>
	public class LogChallengeEventRequest_HERO_SET_STOREXP : GSTypedRequest<LogChallengeEventRequest_HERO_SET_STOREXP, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_HERO_SET_STOREXP() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "HERO_SET_STOREXP");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_HERO_SET_STOREXP SetChallengeInstanceId( String challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_HERO_SET_STOREXP Set_HERO_ID( System.Int64 value )
		{
			request.AddNumber("HERO_ID", value );
			return this;
		}

		public LogChallengeEventRequest_HERO_SET_STOREXP Set_STORE_XP( System.Int64 value )
		{
			request.AddNumber("STORE_XP", value );
			return this;
		}
	}

	/// <summary>
	/// Plain HERO_SET_TOWER_ID request pairing a numeric HERO_ID with a numeric TOWER_ID.
	/// </summary>
	public class LogEventRequest_HERO_SET_TOWER_ID : GSTypedRequest<LogEventRequest_HERO_SET_TOWER_ID, LogEventResponse>
	{
		public LogEventRequest_HERO_SET_TOWER_ID() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "HERO_SET_TOWER_ID");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		public LogEventRequest_HERO_SET_TOWER_ID Set_HERO_ID( System.Int64 value )
		{
			request.AddNumber("HERO_ID", value );
			return this;
		}

		public LogEventRequest_HERO_SET_TOWER_ID Set_TOWER_ID( System.Int64 value )
		{
			request.AddNumber("TOWER_ID", value );
			return this;
		}
	}
	
	/// <summary>
	/// Challenge HERO_SET_TOWER_ID request with HERO_ID, TOWER_ID and challengeInstanceId.
	/// </summary>
	public class LogChallengeEventRequest_HERO_SET_TOWER_ID : GSTypedRequest<LogChallengeEventRequest_HERO_SET_TOWER_ID, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_HERO_SET_TOWER_ID() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "HERO_SET_TOWER_ID");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_HERO_SET_TOWER_ID SetChallengeInstanceId( String challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_HERO_SET_TOWER_ID Set_HERO_ID( System.Int64 value )
		{
			request.AddNumber("HERO_ID", value );
			return this;
		}

		public LogChallengeEventRequest_HERO_SET_TOWER_ID Set_TOWER_ID( System.Int64 value )
		{
			request.AddNumber("TOWER_ID", value );
			return this;
		}
	}

	/// <summary>
	/// Plain HERO_TALENT_ROLL request with HERO_ID and USE_BOTTLE, both sent as Int64 numbers.
	/// </summary>
	public class LogEventRequest_HERO_TALENT_ROLL : GSTypedRequest<LogEventRequest_HERO_TALENT_ROLL, LogEventResponse>
	{
		public LogEventRequest_HERO_TALENT_ROLL() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "HERO_TALENT_ROLL");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		public LogEventRequest_HERO_TALENT_ROLL Set_HERO_ID( System.Int64 value )
		{
			request.AddNumber("HERO_ID", value );
			return this;
		}

		/// <summary>
		/// USE_BOTTLE is typed as a 64-bit number rather than a bool, so any whole value a caller
		/// passes is sent unchanged.
		/// </summary>
		public LogEventRequest_HERO_TALENT_ROLL Set_USE_BOTTLE( System.Int64 value )
		{
			request.AddNumber("USE_BOTTLE", value );
			return this;
		}
	}
	
	/// <summary>
	/// Challenge HERO_TALENT_ROLL request; its attribute setter writes only HERO_ID, so USE_BOTTLE
	/// can be sent only through the plain form.
	/// </summary>
	public class LogChallengeEventRequest_HERO_TALENT_ROLL : GSTypedRequest<LogChallengeEventRequest_HERO_TALENT_ROLL, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_HERO_TALENT_ROLL() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "HERO_TALENT_ROLL");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_HERO_TALENT_ROLL SetChallengeInstanceId( String challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_HERO_TALENT_ROLL Set_HERO_ID( System.Int64 value )
		{
			request.AddNumber("HERO_ID", value );
			return this;
		}
	}

	/// <summary>
	/// Plain HERO_TALENT_UPGRADE request with HERO_ID and IS_CERTAIN as Int64 numbers.
	/// </summary>
	public class LogEventRequest_HERO_TALENT_UPGRADE : GSTypedRequest<LogEventRequest_HERO_TALENT_UPGRADE, LogEventResponse>
	{
		public LogEventRequest_HERO_TALENT_UPGRADE() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "HERO_TALENT_UPGRADE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		public LogEventRequest_HERO_TALENT_UPGRADE Set_HERO_ID( System.Int64 value )
		{
			request.AddNumber("HERO_ID", value );
			return this;
		}

		/// <summary>
		/// IS_CERTAIN is a number, not a bool, so whatever whole value is passed is sent as given.
		/// </summary>
		public LogEventRequest_HERO_TALENT_UPGRADE Set_IS_CERTAIN( System.Int64 value )
		{
			request.AddNumber("IS_CERTAIN", value );
			return this;
		}
	}
	
	/// <summary>
	/// Challenge HERO_TALENT_UPGRADE request; beside challengeInstanceId it has a setter only for
	/// HERO_ID, not IS_CERTAIN.
	/// </summary>
	public class LogChallengeEventRequest_HERO_TALENT_UPGRADE : GSTypedRequest<LogChallengeEventRequest_HERO_TALENT_UPGRADE, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_HERO_TALENT_UPGRADE() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "HERO_TALENT_UPGRADE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_HERO_TALENT_UPGRADE SetChallengeInstanceId( String challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_HERO_TALENT_UPGRADE Set_HERO_ID( System.Int64 value )
		{
			request.AddNumber("HERO_ID", value );
			return this;
		}
	}

	/// <summary>
	/// Plain RANKING request carrying one numeric MIGHT attribute.
	/// </summary>
	public class LogEventRequest_RANKING : GSTypedRequest<LogEventRequest_RANKING, LogEventResponse>
	{
		public LogEventRequest_RANKING() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "RANKING");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		public LogEventRequest_RANKING Set_MIGHT( System.Int64 value )
		{
			request.AddNumber("MIGHT", value );
			return this;
		}
	}
	
	/// <summary>
	/// Challenge RANKING request: MIGHT plus challengeInstanceId.
	/// </summary>
	public class LogChallengeEventRequest_RANKING : GSTypedRequest<LogChallengeEventRequest_RANKING, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_RANKING() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "RANKING");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_RANKING SetChallengeInstanceId( String challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_RANKING Set_MIGHT( System.Int64 value )
		{
			request.AddNumber("MIGHT", value );
			return this;
		}
	}

	/// <summary>
	/// Plain NG_PLUS request with no attribute setters; it sends only its event key.
	/// </summary>
	public class LogEventRequest_NG_PLUS : GSTypedRequest<LogEventRequest_NG_PLUS, LogEventResponse>
	{
		public LogEventRequest_NG_PLUS() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "NG_PLUS");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

	}
	
	/// <summary>
	/// Challenge NG_PLUS request; challengeInstanceId is the only value it can add.
	/// </summary>
	public class LogChallengeEventRequest_NG_PLUS : GSTypedRequest<LogChallengeEventRequest_NG_PLUS, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_NG_PLUS() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "NG_PLUS");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_NG_PLUS SetChallengeInstanceId( String challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
	}


	/// <summary>
	/// Plain OBSTACLE_REMOVE request with a single numeric ID.
	/// </summary>
	public class LogEventRequest_OBSTACLE_REMOVE : GSTypedRequest<LogEventRequest_OBSTACLE_REMOVE, LogEventResponse>
	{
		public LogEventRequest_OBSTACLE_REMOVE() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "OBSTACLE_REMOVE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		public LogEventRequest_OBSTACLE_REMOVE Set_ID( System.Int64 value )
		{
			request.AddNumber("ID", value );
			return this;
		}
	}
	
	/// <summary>
	/// Challenge OBSTACLE_REMOVE request: numeric ID plus challengeInstanceId.
	/// </summary>
	public class LogChallengeEventRequest_OBSTACLE_REMOVE : GSTypedRequest<LogChallengeEventRequest_OBSTACLE_REMOVE, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_OBSTACLE_REMOVE() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "OBSTACLE_REMOVE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_OBSTACLE_REMOVE SetChallengeInstanceId( String challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_OBSTACLE_REMOVE Set_ID( System.Int64 value )
		{
			request.AddNumber("ID", value );
			return this;
		}
	}

	/// <summary>
	/// Plain PATTERN_DELETE request whose ID is a string, unlike the numeric IDs of the resurrect
	/// and obstacle events.
	/// </summary>
	public class LogEventRequest_PATTERN_DELETE : GSTypedRequest<LogEventRequest_PATTERN_DELETE, LogEventResponse>
	{
		public LogEventRequest_PATTERN_DELETE() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "PATTERN_DELETE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		public LogEventRequest_PATTERN_DELETE Set_ID( System.String value )
		{
			request.AddString("ID", value );
			return this;
		}
	}
	
	/// <summary>
	/// Challenge PATTERN_DELETE request: string ID plus challengeInstanceId.
	/// </summary>
	public class LogChallengeEventRequest_PATTERN_DELETE : GSTypedRequest<LogChallengeEventRequest_PATTERN_DELETE, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_PATTERN_DELETE() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "PATTERN_DELETE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_PATTERN_DELETE SetChallengeInstanceId( String challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_PATTERN_DELETE Set_ID( System.String value )
		{
			request.AddString("ID", value );
			return this;
		}
	}

	/// <summary>
	/// Plain PATTERN_VIEW request; like PATTERN_DELETE it takes a string ID.
	/// </summary>
	public class LogEventRequest_PATTERN_VIEW : GSTypedRequest<LogEventRequest_PATTERN_VIEW, LogEventResponse>
	{
		public LogEventRequest_PATTERN_VIEW() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "PATTERN_VIEW");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		public LogEventRequest_PATTERN_VIEW Set_ID( System.String value )
		{
			request.AddString("ID", value );
			return this;
		}
	}
	
	/// <summary>
	/// Challenge PATTERN_VIEW request: string ID plus challengeInstanceId.
	/// </summary>
	public class LogChallengeEventRequest_PATTERN_VIEW : GSTypedRequest<LogChallengeEventRequest_PATTERN_VIEW, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_PATTERN_VIEW() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "PATTERN_VIEW");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_PATTERN_VIEW SetChallengeInstanceId( String challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_PATTERN_VIEW Set_ID( System.String value )
		{
			request.AddString("ID", value );
			return this;
		}
	}

	/// <summary>
	/// Plain PULL_GLOBAL_GUILDS_RANKING request with three attributes: numeric SKIP and JOIN_F and
	/// a string SEARCH. It is the only ranking request here with JOIN_F.
	/// </summary>
	public class LogEventRequest_PULL_GLOBAL_GUILDS_RANKING : GSTypedRequest<LogEventRequest_PULL_GLOBAL_GUILDS_RANKING, LogEventResponse>
	{
		public LogEventRequest_PULL_GLOBAL_GUILDS_RANKING() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "PULL_GLOBAL_GUILDS_RANKING");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		/// <summary>
		/// SKIP is an Int64 written under the upper-case key SKIP, the same spelling the guild and
		/// pattern pulls use.
		/// </summary>
		public LogEventRequest_PULL_GLOBAL_GUILDS_RANKING Set_SKIP( System.Int64 value )
		{
			request.AddNumber("SKIP", value );
			return this;
		}

		public LogEventRequest_PULL_GLOBAL_GUILDS_RANKING Set_JOIN_F( System.Int64 value )
		{
			request.AddNumber("JOIN_F", value );
			return this;
		}

		/// <summary>
		/// SEARCH is sent as the string given; any matching done with it is outside this class.
		/// </summary>
		public LogEventRequest_PULL_GLOBAL_GUILDS_RANKING Set_SEARCH( System.String value )
		{
			request.AddString("SEARCH", value );
			return this;
		}
	}

	/// <summary>
	/// Challenge PULL_GLOBAL_GUILDS_RANKING request with the same three attributes plus
	/// challengeInstanceId.
	/// </summary>
	public class LogChallengeEventRequest_PULL_GLOBAL_GUILDS_RANKING : GSTypedRequest<LogChallengeEventRequest_PULL_GLOBAL_GUILDS_RANKING, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_PULL_GLOBAL_GUILDS_RANKING() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "PULL_GLOBAL_GUILDS_RANKING");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_PULL_GLOBAL_GUILDS_RANKING SetChallengeInstanceId( String challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_PULL_GLOBAL_GUILDS_RANKING Set_SKIP( System.Int64 value )
		{
			request.AddNumber("SKIP", value );
			return this;
		}

		public LogChallengeEventRequest_PULL_GLOBAL_GUILDS_RANKING Set_JOIN_F( System.Int64 value )
		{
			request.AddNumber("JOIN_F", value );
			return this;
		}

		public LogChallengeEventRequest_PULL_GLOBAL_GUILDS_RANKING Set_SEARCH( System.String value )
		{
			request.AddString("SEARCH", value );
			return this;
		}
	}

	/// <summary>
	/// Plain PULL_GUILDS_RANKING request with SKIP and SEARCH, but no JOIN_F setter as in the
	/// global variant.
	/// </summary>
	public class LogEventRequest_PULL_GUILDS_RANKING : GSTypedRequest<LogEventRequest_PULL_GUILDS_RANKING, LogEventResponse>
	{
		public LogEventRequest_PULL_GUILDS_RANKING() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "PULL_GUILDS_RANKING");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		public LogEventRequest_PULL_GUILDS_RANKING Set_SKIP( System.Int64 value )
		{
			request.AddNumber("SKIP", value );
			return this;
		}

		public LogEventRequest_PULL_GUILDS_RANKING Set_SEARCH( System.String value )
		{
			request.AddString("SEARCH", value );
			return this;
		}
	}

	/// <summary>
	/// Challenge PULL_GUILDS_RANKING request: SKIP, SEARCH and challengeInstanceId.
	/// </summary>
	public class LogChallengeEventRequest_PULL_GUILDS_RANKING : GSTypedRequest<LogChallengeEventRequest_PULL_GUILDS_RANKING, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_PULL_GUILDS_RANKING() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "PULL_GUILDS_RANKING");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_PULL_GUILDS_RANKING SetChallengeInstanceId( String challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_PULL_GUILDS_RANKING Set_SKIP( System.Int64 value )
		{
			request.AddNumber("SKIP", value );
			return this;
		}

		public LogChallengeEventRequest_PULL_GUILDS_RANKING Set_SEARCH( System.String value )
		{
			request.AddString("SEARCH", value );
			return this;
		}
	}

	/// <summary>
	/// Plain PULL_MIGHT_RANKING request; its setters use mixed-case method names and one mixed-case
	/// key, so each key string below needs checking on its own.
	/// </summary>
	public class LogEventRequest_PULL_MIGHT_RANKING : GSTypedRequest<LogEventRequest_PULL_MIGHT_RANKING, LogEventResponse>
	{
		public LogEventRequest_PULL_MIGHT_RANKING() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "PULL_MIGHT_RANKING");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		/// <summary>
		/// The value is stored under the mixed-case key Skip, not the upper-case SKIP used by the
		/// guild and pattern pulls.
		/// </summary>
		public LogEventRequest_PULL_MIGHT_RANKING Set_Skip( System.Int64 value )
		{
			request.AddNumber("Skip", value );
			return this;
		}

		/// <summary>
		/// Although the method is named Set_Search, it writes the upper-case key SEARCH, the same
		/// key the guild ranking setters use.
		/// </summary>
		public LogEventRequest_PULL_MIGHT_RANKING Set_Search( System.String value )
		{
			request.AddString("SEARCH", value );
			return this;
		}
	}

	/// <summary>
	/// Challenge PULL_MIGHT_RANKING request; beside challengeInstanceId its only setter is
	/// Set_Skip, which also uses the mixed-case Skip key.
	/// </summary>
	public class LogChallengeEventRequest_PULL_MIGHT_RANKING : GSTypedRequest<LogChallengeEventRequest_PULL_MIGHT_RANKING, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_PULL_MIGHT_RANKING() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "PULL_MIGHT_RANKING");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_PULL_MIGHT_RANKING SetChallengeInstanceId( String challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_PULL_MIGHT_RANKING Set_Skip( System.Int64 value )
		{
			request.AddNumber("Skip", value );
			return this;
		}
	}

	/// <summary>
	/// Plain PULL_PATTERNS request with one numeric SKIP attribute under the upper-case key; it
	/// replies with LogEventResponse like the other plain classes.
	/// </summary>
	public class LogEventRequest_PULL_PATTERNS : GSTypedRequest<LogEventRequest_PULL_PATTERNS, LogEventResponse>
	{
		public LogEventRequest_PULL_PATTERNS() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "PULL_PATTERNS");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		public LogEventRequest_PULL_PATTERNS Set_SKIP( System.Int64 value )
		{
			request.AddNumber("SKIP", value );
			return this;
		}
	}

}
