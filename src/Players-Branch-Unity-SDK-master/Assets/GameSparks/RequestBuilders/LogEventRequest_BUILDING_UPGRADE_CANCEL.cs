/*
 * Assembles a plain LogEventRequest for BUILDING_UPGRADE_CANCEL with a numeric ID; the constructor
 * fixes the event key and the reply is wrapped as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_BUILDING_UPGRADE_CANCEL : GSTypedRequest<LogEventRequest_BUILDING_UPGRADE_CANCEL, LogEventResponse>
	{
		public LogEventRequest_BUILDING_UPGRADE_CANCEL() : base("LogEventRequest")
		{
			request.AddString("eventKey", "BUILDING_UPGRADE_CANCEL");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		public LogEventRequest_BUILDING_UPGRADE_CANCEL Set_ID( long value )
		{
			request.AddNumber("ID", value);
			return this;
		}
	}
}
