/*
 * Assembles a plain LogEventRequest for BUILDING_TIME_SYNC carrying a numeric ID. Unlike the
 * challenge variant, it has no challenge instance setter, and the reply becomes a
 * LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_BUILDING_TIME_SYNC : GSTypedRequest<LogEventRequest_BUILDING_TIME_SYNC, LogEventResponse>
	{
		public LogEventRequest_BUILDING_TIME_SYNC() : base("LogEventRequest")
		{
			request.AddString("eventKey", "BUILDING_TIME_SYNC");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		public LogEventRequest_BUILDING_TIME_SYNC Set_ID( long value )
		{
			request.AddNumber("ID", value);
			return this;
		}
	}
}
