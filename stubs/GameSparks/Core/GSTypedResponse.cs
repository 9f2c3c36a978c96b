// Stands in for GameSparks' GSTypedResponse: an answer of the server, read through its fields "error" and "scriptData".
using System.Collections.Generic;

namespace GameSparks.Core
{
    public class GSTypedResponse
    {
        protected readonly GSData response;

        public GSTypedResponse(GSData response)
        {
            this.response = response;
        }

        public GSData BaseData
        {
            get { return response; }
        }

        public IDictionary<string, object> JSONData
        {
            get { return response.BaseData; }
        }

        public string JSONString
        {
            get { return response.JSON; }
        }

        public bool HasErrors
        {
            get { return response.ContainsKey("error"); }
        }

        public GSData Errors
        {
            get { return response.GetObject("error"); }
        }

        public GSData ScriptData
        {
            get { return response.GetObject("scriptData"); }
        }
    }
}
