/*
 * Builds the GameSparks log-event request for the BUILDING_BUY_CONNECTABLE event. It carries a
 * TYPE text, a PREMIUM number and a POSITIONS list of GSData objects. Each setter returns the same
 * request so the calls chain, and the reply is read as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using System.Collections.Generic;


namespace GameSparks.Api.Requests{
	public class LogEventRequest_BUILDING_BUY_CONNECTABLE : GSTypedRequest<LogEventRequest_BUILDING_BUY_CONNECTABLE, LogEventResponse>
	{
		public LogEventRequest_BUILDING_BUY_CONNECTABLE() : base("LogEventRequest")
		{
			request.AddString("eventKey", "BUILDING_BUY_CONNECTABLE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		public LogEventRequest_BUILDING_BUY_CONNECTABLE Set_TYPE( string value )
		{
			request.AddString("TYPE", value );
			return this;
		}

		public LogEventRequest_BUILDING_BUY_CONNECTABLE Set_PREMIUM( long value )
		{
			request.AddNumber("PREMIUM", value );
			return this;
		}

		public LogEventRequest_BUILDING_BUY_CONNECTABLE Set_POSITIONS( List<GSData> value )
		{
			// Several positions travel in this one attribute as a list of objects.
			request.AddObjectList("POSITIONS", value );
			return this;
		}

	}
}
