/*
 * Builds a plain request that logs FINISH_COMBAT; there is no challenge form. Setters add a mix of
 * attributes to the inherited request data: strings for TargetID and AttackType, numbers from
 * float, long, int and double parameters, and numeric lists for Heroes and DH. Each setter returns
 * this, so a full result can be built as one chain.
 */
using System.Collections.Generic;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_FINISH_COMBAT : GSTypedRequest<LogEventRequest_FINISH_COMBAT, LogEventResponse>
	{
		public LogEventRequest_FINISH_COMBAT() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "FINISH_COMBAT");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	
		public LogEventRequest_FINISH_COMBAT Set_TargetID( string value )
		{
			request.AddString("TargetID", value);
			return this;
		}
	
		/// <summary>
		/// Primary, Secondary and Percent take float, so they carry single precision only; for
		/// example, 0.1f is not exactly 0.1 when widened.
		/// </summary>
		public LogEventRequest_FINISH_COMBAT Set_Primary( float value )
		{
			request.AddNumber("Primary", value);
			return this;
		}
	
		public LogEventRequest_FINISH_COMBAT Set_Secondary( float value )
		{
			request.AddNumber("Secondary", value);
			return this;
		}
	
		public LogEventRequest_FINISH_COMBAT Set_AttackType( string value )
		{
			request.AddString("AttackType", value);
			return this;
		}
	
		/// <summary>
		/// Victory is a long rather than a bool, so the caller encodes the outcome as a number.
		/// </summary>
		public LogEventRequest_FINISH_COMBAT Set_Victory( long value )
		{
			request.AddNumber("Victory", value);
			return this;
		}
	
		public LogEventRequest_FINISH_COMBAT Set_Percent( float value )
		{
			request.AddNumber("Percent", value);
			return this;
		}
	
		public LogEventRequest_FINISH_COMBAT Set_Heroes( List<int> value )
		{
			request.AddNumberList("Heroes", value);
			return this;
		}
	
		public LogEventRequest_FINISH_COMBAT Set_DH( List<int> value )
		{
			request.AddNumberList("DH", value);
			return this;
		}
		
		public LogEventRequest_FINISH_COMBAT Set_CC(int cc)
		{
			request.AddNumber("CC", cc);
			return this;
		}

		public LogEventRequest_FINISH_COMBAT Set_ET(double et)
		{
			request.AddNumber("ET", et);
			return this;
		}
	}
}
