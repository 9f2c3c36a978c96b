// Stands in for GameSparks' typed responses: the answers to the requests that the game sends.
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
    public class LogEventResponse : GSTypedResponse
    {
        public LogEventResponse(GSData data) : base(data)
        {
        }
    }

    public class LogChallengeEventResponse : GSTypedResponse
    {
        public LogChallengeEventResponse(GSData data) : base(data)
        {
        }
    }

    /// <summary>
    /// Only UserId is given here; GameSparks' AuthenticationResponse also gives the auth token, the
    /// display name and whether the player is new.
    /// </summary>
    public class AuthenticationResponse : GSTypedResponse
    {
        public AuthenticationResponse(GSData data) : base(data)
        {
        }

        public string UserId
        {
            get { return response.GetString("userId"); }
        }
    }

    public class AccountDetailsResponse : GSTypedResponse
    {
        public AccountDetailsResponse(GSData data) : base(data)
        {
        }

        public string UserId
        {
            get { return response.GetString("userId"); }
        }

        public GSData ExternalIds
        {
            get { return response.GetObject("externalIds"); }
        }
    }

    public class ChangeUserDetailsResponse : GSTypedResponse
    {
        public ChangeUserDetailsResponse(GSData data) : base(data)
        {
        }
    }
}
