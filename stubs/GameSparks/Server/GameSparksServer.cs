// Stand-in for the game's GameSparks server, in-process; no address is called. Authentication answers success with a player id;
// an event (LogEventRequest / LogChallengeEventRequest) is answered by its eventKey: the error or answer a test set, else the scriptData
// held by Answers/<eventKey>.json (copied beside the program as GameSparksAnswers/), else an empty scriptData.
using System;
using System.Collections.Generic;
using System.IO;
using GameSparks.Core;

namespace GameSparks
{
    public static class GameSparksServer
    {
        public const string PlayerId = "000000000000000000000001";

        static readonly Dictionary<string, string> answers = new Dictionary<string, string>();
        static readonly Dictionary<string, string> errors = new Dictionary<string, string>();
        static long lastMessageId;

        // Every request received, as sent: "@class", "eventKey" and the fields.
        public static readonly List<GSData> Requests = new List<GSData>();

        // The scriptData (JSON object) that answers the events of this eventKey.
        public static void SetAnswer(string eventKey, string scriptDataJson)
        {
            answers[eventKey] = scriptDataJson;
        }

        // The error (JSON object) that answers the events of this eventKey.
        public static void SetError(string eventKey, string errorJson)
        {
            errors[eventKey] = errorJson;
        }

        // Pushes a ScriptMessage with this data to the player.
        public static void SendScriptMessage(GSData data)
        {
            GSData message = new GSData();
            message["@class"] = ".ScriptMessage";
            message["messageId"] = (++lastMessageId).ToString();
            message["data"] = data;
            GameSparksApi.Receive(message.JSON);
        }

        // Forgets the answers and errors that were set and the requests received; the connection drops what was on its way.
        public static void Reset()
        {
            GameSparksApi.Reset();
            answers.Clear();
            errors.Clear();
            Requests.Clear();
        }

        internal static string Handle(string requestJson)
        {
            GSData request = (GSData)GSJson.From(requestJson);
            Requests.Add(request);
            GSData response = new GSData();
            response["requestId"] = request.GetString("requestId");
            string kind = request.GetString("@class");
            switch (kind)
            {
                case ".DeviceAuthenticationRequest":
                case ".FacebookConnectRequest":
                case ".GooglePlusConnectRequest":
                    response["@class"] = ".AuthenticationResponse";
                    response["authToken"] = Guid.NewGuid().ToString();
                    response["newPlayer"] = false;
                    response["userId"] = PlayerId;
                    break;
                case ".AccountDetailsRequest":
                    response["@class"] = ".AccountDetailsResponse";
                    response["userId"] = PlayerId;
                    response["externalIds"] = new GSData();
                    break;
                case ".ChangeUserDetailsRequest":
                    response["@class"] = ".ChangeUserDetailsResponse";
                    break;
                case ".LogEventRequest":
                case ".LogChallengeEventRequest":
                    response["@class"] = kind.Replace("Request", "Response");
                    string eventKey = request.GetString("eventKey");
                    string json;
                    if (errors.TryGetValue(eventKey, out json)) response["error"] = GSJson.From(json);
                    else response["scriptData"] = GSJson.From(answers.TryGetValue(eventKey, out json) ? json : FileAnswer(eventKey));
                    break;
                default:
                    response["error"] = GSJson.From("{\"@class\":\"UNRECOGNISED\"}");
                    break;
            }
            return response.JSON;
        }

        static string FileAnswer(string eventKey)
        {
            string path = Path.Combine(AppContext.BaseDirectory, "GameSparksAnswers", eventKey + ".json");
            return File.Exists(path) ? File.ReadAllText(path) : "{}";
        }
    }
}
