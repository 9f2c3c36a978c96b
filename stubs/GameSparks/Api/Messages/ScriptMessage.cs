// Stands in for GameSparks' ScriptMessage: a message that the server's scripts push to the player ("@class" ".ScriptMessage", "messageId", "data").
using GameSparks.Core;

namespace GameSparks.Api.Messages
{
    public class ScriptMessage : GSData
    {
        public ScriptMessage(GSData message) : base(message)
        {
        }
    }
}
