/*
 * Builds typed request objects for guild events, usually as a pair per event key: a
 * LogEventRequest class and a LogChallengeEventRequest class. Each constructor hands the request
 * type name to the base class and writes a fixed eventKey into the inherited request data, so
 * callers only supply the event's own attributes. Every setter writes one named field into that
 * shared request object and returns the same instance, so calls can be chained in one expression.
 * BuildResponse turns the raw reply into the response type named in the class's second type
 * argument. The challenge classes also take a challengeInstanceId that ties the event to one
 * challenge.
 */
namespace GameSparks.Api.Requests{
		using GameSparks.Core;
		using GameSparks.Api.Requests;
		using GameSparks.Api.Responses;
		using GameSparks.Api.Messages;
	/// <summary>
	/// Challenge-scoped GUILD_EDIT event. The first type argument is this class itself, and the
	/// second, LogChallengeEventResponse, matches the object BuildResponse creates below.
	/// </summary>
	public class LogChallengeEventRequest_GUILD_EDIT : GSTypedRequest<LogChallengeEventRequest_GUILD_EDIT,LogChallengeEventResponse>
	{
		/// <summary>
		/// The string passed to base selects the request type. Writing eventKey here means every
		/// instance starts keyed to GUILD_EDIT without the caller setting it.
		/// </summary>
		public LogChallengeEventRequest_GUILD_EDIT() : base("LogChallengeEventRequest"){ 
			request.AddString("eventKey", "GUILD_EDIT");
		}
		
		/// <summary>
		/// Wraps the raw reply in the typed response. The explicit cast throws InvalidCastException
		/// if the reply is a GSObject whose runtime type is not GSData.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData) response);
		}

		/// <summary>
		/// Links the event to one challenge instance. It returns this, so it can be chained with
		/// the Set_ calls below in any order, because each call writes under its own key.
		/// </summary>
		public LogChallengeEventRequest_GUILD_EDIT SetChallengeInstanceId(string challengeInstanceId){
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// MSG is stored as a string field on the shared request, not in a field of this class, so
		/// the value lives only in the request data.
		/// </summary>
		public LogChallengeEventRequest_GUILD_EDIT Set_MSG( string value )
		{
			request.AddString("MSG", value );
			return this;
		}
		/// <summary>
		/// NAME is a second string attribute, written the same way as MSG.
		/// </summary>
		public LogChallengeEventRequest_GUILD_EDIT Set_NAME( string value )
		{
			request.AddString("NAME", value );
			return this;
		}
		/// <summary>
		/// MIGHT goes through AddNumber, so it is carried as a number rather than text, unlike MSG
		/// and NAME.
		/// </summary>
		public LogChallengeEventRequest_GUILD_EDIT Set_MIGHT( long value )
		{
			request.AddNumber("MIGHT", value );
			return this;
		}
		/// <summary>
		/// REC is also numeric. The parameter is a long, so an int argument widens implicitly
		/// without a cast.
		/// </summary>
		public LogChallengeEventRequest_GUILD_EDIT Set_REC( long value )
		{
			request.AddNumber("REC", value );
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
	/// Plain, non-challenge GUILD_GET_APP event. It has no setters, so the eventKey written in the
	/// constructor is its whole payload.
	/// </summary>
	public class LogEventRequest_GUILD_GET_APP : GSTypedRequest<LogEventRequest_GUILD_GET_APP,LogEventResponse>
	{
		/// <summary>
		/// "LogEventRequest" is the type name for the plain variants. The challenge variants pass
		/// "LogChallengeEventRequest" instead, even for the same eventKey.
		/// </summary>
		public LogEventRequest_GUILD_GET_APP() : base("LogEventRequest"){ 
			request.AddString("eventKey", "GUILD_GET_APP");
		}
		
		/// <summary>
		/// Builds a LogEventResponse rather than the challenge response, matching this class's
		/// second type argument. The same GSData cast rule applies.
		/// </summary>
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
	/// Challenge twin of the class above. Beyond eventKey, its only input is challengeInstanceId.
	/// </summary>
	public class LogChallengeEventRequest_GUILD_GET_APP : GSTypedRequest<LogChallengeEventRequest_GUILD_GET_APP,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GUILD_GET_APP() : base("LogChallengeEventRequest"){ 
			request.AddString("eventKey", "GUILD_GET_APP");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData) response);
		}

		/// <summary>
		/// Chainable. It adds challengeInstanceId to the request; nothing else differs from the
		/// plain GUILD_GET_APP request.
		/// </summary>
		public LogChallengeEventRequest_GUILD_GET_APP SetChallengeInstanceId(string challengeInstanceId){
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
	/// GUILD_GET_DONATIONS takes no attributes, so its request holds just the key written in the
	/// constructor.
	/// </summary>
	public class LogEventRequest_GUILD_GET_DONATIONS : GSTypedRequest<LogEventRequest_GUILD_GET_DONATIONS,LogEventResponse>
	{
		public LogEventRequest_GUILD_GET_DONATIONS() : base("LogEventRequest"){ 
			request.AddString("eventKey", "GUILD_GET_DONATIONS");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			// Same response wrapping as the other plain events. The reply is cast to GSData before
			// the LogEventResponse is built.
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
	/// Challenge form of GUILD_GET_DONATIONS. Apart from the key, it carries only the challenge
	/// instance id.
	/// </summary>
	public class LogChallengeEventRequest_GUILD_GET_DONATIONS : GSTypedRequest<LogChallengeEventRequest_GUILD_GET_DONATIONS,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GUILD_GET_DONATIONS() : base("LogChallengeEventRequest"){ 
			request.AddString("eventKey", "GUILD_GET_DONATIONS");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData) response);
		}

		/// <summary>
		/// Returns the same instance, so the id can be set inline where the request is created.
		/// </summary>
		public LogChallengeEventRequest_GUILD_GET_DONATIONS SetChallengeInstanceId(string challengeInstanceId){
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
	/// GUILD_GET_UPGRADES has no setters. The request is complete once the constructor has written
	/// its eventKey.
	/// </summary>
	public class LogEventRequest_GUILD_GET_UPGRADES : GSTypedRequest<LogEventRequest_GUILD_GET_UPGRADES,LogEventResponse>
	{
		public LogEventRequest_GUILD_GET_UPGRADES() : base("LogEventRequest"){ 
			request.AddString("eventKey", "GUILD_GET_UPGRADES");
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
	/// Challenge form of GUILD_GET_UPGRADES, with challengeInstanceId as its only added field.
	/// </summary>
	public class LogChallengeEventRequest_GUILD_GET_UPGRADES : GSTypedRequest<LogChallengeEventRequest_GUILD_GET_UPGRADES,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GUILD_GET_UPGRADES() : base("LogChallengeEventRequest"){ 
			request.AddString("eventKey", "GUILD_GET_UPGRADES");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData) response);
		}

		public LogChallengeEventRequest_GUILD_GET_UPGRADES SetChallengeInstanceId(string challengeInstanceId){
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
	/// GUILD_GIVE_LEADER names its target through a single string ID attribute.
	/// </summary>
	public class LogEventRequest_GUILD_GIVE_LEADER : GSTypedRequest<LogEventRequest_GUILD_GIVE_LEADER,LogEventResponse>
	{
		public LogEventRequest_GUILD_GIVE_LEADER() : base("LogEventRequest"){ 
			request.AddString("eventKey", "GUILD_GIVE_LEADER");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		/// <summary>
		/// ID is written with AddString. Nothing here validates or converts it, so an empty or null
		/// string is handed to AddString unchanged.
		/// </summary>
		public LogEventRequest_GUILD_GIVE_LEADER Set_ID( string value )
		{
			request.AddString("ID", value );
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
	/// Challenge form of GUILD_GIVE_LEADER. It takes the same string ID plus challengeInstanceId.
	/// </summary>
	public class LogChallengeEventRequest_GUILD_GIVE_LEADER : GSTypedRequest<LogChallengeEventRequest_GUILD_GIVE_LEADER,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GUILD_GIVE_LEADER() : base("LogChallengeEventRequest"){ 
			request.AddString("eventKey", "GUILD_GIVE_LEADER");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData) response);
		}

		public LogChallengeEventRequest_GUILD_GIVE_LEADER SetChallengeInstanceId(string challengeInstanceId){
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// Same ID key and string type as the plain variant, so both forms carry the value
		/// identically.
		/// </summary>
		public LogChallengeEventRequest_GUILD_GIVE_LEADER Set_ID( string value )
		{
			request.AddString("ID", value );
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
	/// GUILD_INFO has no attributes; the plain request contains only its eventKey.
	/// </summary>
	public class LogEventRequest_GUILD_INFO : GSTypedRequest<LogEventRequest_GUILD_INFO,LogEventResponse>
	{
		public LogEventRequest_GUILD_INFO() : base("LogEventRequest"){ 
			request.AddString("eventKey", "GUILD_INFO");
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
	/// Challenge form of GUILD_INFO. Only challengeInstanceId can be added.
	/// </summary>
	public class LogChallengeEventRequest_GUILD_INFO : GSTypedRequest<LogChallengeEventRequest_GUILD_INFO,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GUILD_INFO() : base("LogChallengeEventRequest"){ 
			request.AddString("eventKey", "GUILD_INFO");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData) response);
		}

		public LogChallengeEventRequest_GUILD_INFO SetChallengeInstanceId(string challengeInstanceId){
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
	/// GUILD_JOIN selects its guild through the string ID attribute set below.
	/// </summary>
	public class LogEventRequest_GUILD_JOIN : GSTypedRequest<LogEventRequest_GUILD_JOIN,LogEventResponse>
	{
		public LogEventRequest_GUILD_JOIN() : base("LogEventRequest"){ 
			request.AddString("eventKey", "GUILD_JOIN");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		/// <summary>
		/// Writes ID as text. Calling it again on the same instance goes to AddString with the same
		/// key, so the result depends on how the request data treats repeated keys.
		/// </summary>
		public LogEventRequest_GUILD_JOIN Set_ID( string value )
		{
			request.AddString("ID", value );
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
	/// Challenge form of GUILD_JOIN. It has the same string ID attribute as the plain form.
	/// </summary>
	public class LogChallengeEventRequest_GUILD_JOIN : GSTypedRequest<LogChallengeEventRequest_GUILD_JOIN,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GUILD_JOIN() : base("LogChallengeEventRequest"){ 
			request.AddString("eventKey", "GUILD_JOIN");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData) response);
		}

		public LogChallengeEventRequest_GUILD_JOIN SetChallengeInstanceId(string challengeInstanceId){
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// Chainable with SetChallengeInstanceId above, in either order.
		/// </summary>
		public LogChallengeEventRequest_GUILD_JOIN Set_ID( string value )
		{
			request.AddString("ID", value );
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
	/// GUILD_KICK identifies its target member through a string ID.
	/// </summary>
	public class LogEventRequest_GUILD_KICK : GSTypedRequest<LogEventRequest_GUILD_KICK,LogEventResponse>
	{
		public LogEventRequest_GUILD_KICK() : base("LogEventRequest"){ 
			request.AddString("eventKey", "GUILD_KICK");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		/// <summary>
		/// The ID is passed straight to AddString without any checks.
		/// </summary>
		public LogEventRequest_GUILD_KICK Set_ID( string value )
		{
			request.AddString("ID", value );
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
	/// Challenge form of GUILD_KICK, carrying the ID and the challenge instance id.
	/// </summary>
	public class LogChallengeEventRequest_GUILD_KICK : GSTypedRequest<LogChallengeEventRequest_GUILD_KICK,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GUILD_KICK() : base("LogChallengeEventRequest"){ 
			request.AddString("eventKey", "GUILD_KICK");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData) response);
		}

		public LogChallengeEventRequest_GUILD_KICK SetChallengeInstanceId(string challengeInstanceId){
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_GUILD_KICK Set_ID( string value )
		{
			request.AddString("ID", value );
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
	/// GUILD_LEAVE carries no attributes beyond its eventKey.
	/// </summary>
	public class LogEventRequest_GUILD_LEAVE : GSTypedRequest<LogEventRequest_GUILD_LEAVE,LogEventResponse>
	{
		public LogEventRequest_GUILD_LEAVE() : base("LogEventRequest"){ 
			request.AddString("eventKey", "GUILD_LEAVE");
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
	/// Challenge form of GUILD_LEAVE, with only challengeInstanceId added.
	/// </summary>
	public class LogChallengeEventRequest_GUILD_LEAVE : GSTypedRequest<LogChallengeEventRequest_GUILD_LEAVE,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GUILD_LEAVE() : base("LogChallengeEventRequest"){ 
			request.AddString("eventKey", "GUILD_LEAVE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData) response);
		}

		public LogChallengeEventRequest_GUILD_LEAVE SetChallengeInstanceId(string challengeInstanceId){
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
	/// GUILD_MEMBERS is a plain event with one numeric attribute.
	/// </summary>
	public class LogEventRequest_GUILD_MEMBERS : GSTypedRequest<LogEventRequest_GUILD_MEMBERS,LogEventResponse>
	{
		public LogEventRequest_GUILD_MEMBERS() : base("LogEventRequest"){ 
			request.AddString("eventKey", "GUILD_MEMBERS");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		/// <summary>
		/// UPG is written with AddNumber. The challenge twin below has no setter for it, so that
		/// form carries only eventKey and challengeInstanceId.
		/// </summary>
		public LogEventRequest_GUILD_MEMBERS Set_UPG( long value )
		{
			request.AddNumber("UPG", value );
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
	/// Challenge form of GUILD_MEMBERS. Its only setter is SetChallengeInstanceId.
	/// </summary>
	public class LogChallengeEventRequest_GUILD_MEMBERS : GSTypedRequest<LogChallengeEventRequest_GUILD_MEMBERS,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GUILD_MEMBERS() : base("LogChallengeEventRequest"){ 
			request.AddString("eventKey", "GUILD_MEMBERS");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData) response);
		}

		public LogChallengeEventRequest_GUILD_MEMBERS SetChallengeInstanceId(string challengeInstanceId){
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
	/// GUILD_PROMOTE names the member with a string ID.
	/// </summary>
	public class LogEventRequest_GUILD_PROMOTE : GSTypedRequest<LogEventRequest_GUILD_PROMOTE,LogEventResponse>
	{
		public LogEventRequest_GUILD_PROMOTE() : base("LogEventRequest"){ 
			request.AddString("eventKey", "GUILD_PROMOTE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		/// <summary>
		/// Writes ID as text, like the other guild events that take a member or guild id.
		/// </summary>
		public LogEventRequest_GUILD_PROMOTE Set_ID( string value )
		{
			request.AddString("ID", value );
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
	/// Challenge form of GUILD_PROMOTE. It has the same string ID plus the challenge link.
	/// </summary>
	public class LogChallengeEventRequest_GUILD_PROMOTE : GSTypedRequest<LogChallengeEventRequest_GUILD_PROMOTE,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GUILD_PROMOTE() : base("LogChallengeEventRequest"){ 
			request.AddString("eventKey", "GUILD_PROMOTE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData) response);
		}

		public LogChallengeEventRequest_GUILD_PROMOTE SetChallengeInstanceId(string challengeInstanceId){
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_GUILD_PROMOTE Set_ID( string value )
		{
			request.AddString("ID", value );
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
	/// GUILD_SEARCH takes a single NAME string.
	/// </summary>
	public class LogEventRequest_GUILD_SEARCH : GSTypedRequest<LogEventRequest_GUILD_SEARCH,LogEventResponse>
	{
		public LogEventRequest_GUILD_SEARCH() : base("LogEventRequest"){ 
			request.AddString("eventKey", "GUILD_SEARCH");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		/// <summary>
		/// NAME is stored under the same key and type as in GUILD_EDIT. Any matching rules belong
		/// to whatever handles the event, not to this class.
		/// </summary>
		public LogEventRequest_GUILD_SEARCH Set_NAME( string value )
		{
			request.AddString("NAME", value );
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
	/// Challenge form of GUILD_SEARCH. NAME is handled identically to the plain variant.
	/// </summary>
	public class LogChallengeEventRequest_GUILD_SEARCH : GSTypedRequest<LogChallengeEventRequest_GUILD_SEARCH,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GUILD_SEARCH() : base("LogChallengeEventRequest"){ 
			request.AddString("eventKey", "GUILD_SEARCH");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData) response);
		}

		public LogChallengeEventRequest_GUILD_SEARCH SetChallengeInstanceId(string challengeInstanceId){
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_GUILD_SEARCH Set_NAME( string value )
		{
			request.AddString("NAME", value );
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
	/// GUILD_TROOPS_REQ carries one text attribute, MSG.
	/// </summary>
	public class LogEventRequest_GUILD_TROOPS_REQ : GSTypedRequest<LogEventRequest_GUILD_TROOPS_REQ,LogEventResponse>
	{
		public LogEventRequest_GUILD_TROOPS_REQ() : base("LogEventRequest"){ 
			request.AddString("eventKey", "GUILD_TROOPS_REQ");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		/// <summary>
		/// MSG is a string field written with AddString. No length or content checks happen here.
		/// </summary>
		public LogEventRequest_GUILD_TROOPS_REQ Set_MSG( string value )
		{
			request.AddString("MSG", value );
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
	/// Challenge form of GUILD_TROOPS_REQ, with MSG and challengeInstanceId.
	/// </summary>
	public class LogChallengeEventRequest_GUILD_TROOPS_REQ : GSTypedRequest<LogChallengeEventRequest_GUILD_TROOPS_REQ,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GUILD_TROOPS_REQ() : base("LogChallengeEventRequest"){ 
			request.AddString("eventKey", "GUILD_TROOPS_REQ");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData) response);
		}

		public LogChallengeEventRequest_GUILD_TROOPS_REQ SetChallengeInstanceId(string challengeInstanceId){
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_GUILD_TROOPS_REQ Set_MSG( string value )
		{
			request.AddString("MSG", value );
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
	/// GUILD_UPGRADE_DONATE combines one string attribute, TYPE, with two numeric ones, VAL and T.
	/// </summary>
	public class LogEventRequest_GUILD_UPGRADE_DONATE : GSTypedRequest<LogEventRequest_GUILD_UPGRADE_DONATE,LogEventResponse>
	{
		public LogEventRequest_GUILD_UPGRADE_DONATE() : base("LogEventRequest"){ 
			request.AddString("eventKey", "GUILD_UPGRADE_DONATE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		/// <summary>
		/// TYPE is text, while the amount goes in VAL as a number.
		/// </summary>
		public LogEventRequest_GUILD_UPGRADE_DONATE Set_TYPE( string value )
		{
			request.AddString("TYPE", value );
			return this;
		}
		/// <summary>
		/// VAL is a long written with AddNumber. Negative or zero values are not rejected here.
		/// </summary>
		public LogEventRequest_GUILD_UPGRADE_DONATE Set_VAL( long value )
		{
			request.AddNumber("VAL", value );
			return this;
		}
		/// <summary>
		/// T exists only on this plain variant. The challenge form below has TYPE and VAL but no T,
		/// so code that fills T cannot be reused unchanged for it.
		/// </summary>
		public LogEventRequest_GUILD_UPGRADE_DONATE Set_T( long value )
		{
			request.AddNumber("T", value );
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
	/// Challenge form of GUILD_UPGRADE_DONATE. It accepts TYPE and VAL along with
	/// challengeInstanceId.
	/// </summary>
	public class LogChallengeEventRequest_GUILD_UPGRADE_DONATE : GSTypedRequest<LogChallengeEventRequest_GUILD_UPGRADE_DONATE,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GUILD_UPGRADE_DONATE() : base("LogChallengeEventRequest"){ 
			request.AddString("eventKey", "GUILD_UPGRADE_DONATE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData) response);
		}

		public LogChallengeEventRequest_GUILD_UPGRADE_DONATE SetChallengeInstanceId(string challengeInstanceId){
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_GUILD_UPGRADE_DONATE Set_TYPE( string value )
		{
			request.AddString("TYPE", value );
			return this;
		}
		/// <summary>
		/// Same numeric VAL as the plain variant. There is no T setter in this class.
		/// </summary>
		public LogChallengeEventRequest_GUILD_UPGRADE_DONATE Set_VAL( long value )
		{
			request.AddNumber("VAL", value );
			return this;
		}
	}
}
