/*
 * Assembles a plain LogEventRequest for BUILDING_UPGRADE with ID and PREMIUM numbers, each added
 * by a setter that returns this so both can be chained.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_BUILDING_UPGRADE : GSTypedRequest<LogEventRequest_BUILDING_UPGRADE, LogEventResponse>
	{
		public LogEventRequest_BUILDING_UPGRADE() : base("LogEventRequest")
		{
			request.AddString("eventKey", "BUILDING_UPGRADE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			// The raw reply is cast to GSData to build the typed LogEventResponse.
			return new LogEventResponse((GSData)response);
		}
		public LogEventRequest_BUILDING_UPGRADE Set_ID( long value )
		{
			request.AddNumber("ID", value);
			return this;
		}
		public LogEventRequest_BUILDING_UPGRADE Set_PREMIUM( long value )
		{
			request.AddNumber("PREMIUM", value);
			return this;
		}
	}
}
