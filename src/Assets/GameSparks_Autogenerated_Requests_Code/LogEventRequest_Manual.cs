/*
 * Each setter writes one field under the caller's key and returns the same request, so calls chain
 * before sending; the reply is read back as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using System.Collections.Generic;


namespace GameSparks.Api.Requests{
	// An event whose eventKey and fields are given by the caller, for the events that have no request of their own.
	public class LogEventRequest_Manual : GSTypedRequest<LogEventRequest_Manual, LogEventResponse>
	{
		public LogEventRequest_Manual(string eventKey) : base("LogEventRequest")
		{
			request.AddString("eventKey", eventKey);
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData) response);
		}

		public LogEventRequest_Manual SetString( string key, string value )
		{
			request.AddString(key, value );
			return this;
		}

		public LogEventRequest_Manual SetInt( string key, int value )
		{
			// The int, long, float and double setters all go through AddNumber; their names only
			// pick the overload.
			request.AddNumber(key, value );
			return this;
		}

		public LogEventRequest_Manual SetLong( string key, long value )
		{
			request.AddNumber(key, value );
			return this;
		}

		public LogEventRequest_Manual SetFloat( string key, float value )
		{
			request.AddNumber(key, value );
			return this;
		}

		public LogEventRequest_Manual SetDouble( string key, double value )
		{
			request.AddNumber(key, value );
			return this;
		}

		public LogEventRequest_Manual SetBool( string key, bool value )
		{
			request.AddBoolean(key, value );
			return this;
		}

		public LogEventRequest_Manual SetList<T>( string key, List<T> value )
		{
			// Lists have no typed adder here, so the value is stored through the indexer as it is
			// given.
			request[key] = value;
			return this;
		}

		public LogEventRequest_Manual SetJSON( string key, GSData value )
		{
			// A GSData value nests a whole object under the key.
			request.AddObject(key, value );
			return this;
		}

	}
}
