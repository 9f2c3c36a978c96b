// Stands in for GameSparks' authentication and account requests that the login code sends.
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
    /// <summary>
    /// GameSparks' DeviceAuthenticationRequest also has setters for the device's id, model, name,
    /// OS and type and for a display name; this stub has only SetSegments, so the request it sends
    /// carries no device id.
    /// </summary>
    public class DeviceAuthenticationRequest : GSTypedRequest<DeviceAuthenticationRequest, AuthenticationResponse>
    {
        public DeviceAuthenticationRequest() : base("DeviceAuthenticationRequest")
        {
        }

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new AuthenticationResponse(response);
        }

        public DeviceAuthenticationRequest SetSegments(GSRequestData segments)
        {
            request.AddObject("segments", segments);
            return this;
        }
    }

    /// <summary>
    /// GameSparks' FacebookConnectRequest also takes a code, switchIfPossible and syncDisplayName,
    /// which this stub has no setters for.
    /// </summary>
    public class FacebookConnectRequest : GSTypedRequest<FacebookConnectRequest, AuthenticationResponse>
    {
        public FacebookConnectRequest() : base("FacebookConnectRequest")
        {
        }

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new AuthenticationResponse(response);
        }

        public FacebookConnectRequest SetSegments(GSRequestData segments)
        {
            request.AddObject("segments", segments);
            return this;
        }

        public FacebookConnectRequest SetAccessToken(string accessToken)
        {
            request.AddString("accessToken", accessToken);
            return this;
        }

        public FacebookConnectRequest SetDoNotLinkToCurrentPlayer(bool doNotLinkToCurrentPlayer)
        {
            request.AddBoolean("doNotLinkToCurrentPlayer", doNotLinkToCurrentPlayer);
            return this;
        }

        public FacebookConnectRequest SetErrorOnSwitch(bool errorOnSwitch)
        {
            request.AddBoolean("errorOnSwitch", errorOnSwitch);
            return this;
        }
    }

    public class GooglePlusConnectRequest : GSTypedRequest<GooglePlusConnectRequest, AuthenticationResponse>
    {
        public GooglePlusConnectRequest() : base("GooglePlusConnectRequest")
        {
        }

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new AuthenticationResponse(response);
        }

        public GooglePlusConnectRequest SetSegments(GSRequestData segments)
        {
            request.AddObject("segments", segments);
            return this;
        }

        public GooglePlusConnectRequest SetCode(string code)
        {
            request.AddString("code", code);
            return this;
        }

        public GooglePlusConnectRequest SetRedirectUri(string redirectUri)
        {
            request.AddString("redirectUri", redirectUri);
            return this;
        }

        public GooglePlusConnectRequest SetDoNotLinkToCurrentPlayer(bool doNotLinkToCurrentPlayer)
        {
            request.AddBoolean("doNotLinkToCurrentPlayer", doNotLinkToCurrentPlayer);
            return this;
        }

        public GooglePlusConnectRequest SetErrorOnSwitch(bool errorOnSwitch)
        {
            request.AddBoolean("errorOnSwitch", errorOnSwitch);
            return this;
        }
    }

    public class AccountDetailsRequest : GSTypedRequest<AccountDetailsRequest, AccountDetailsResponse>
    {
        public AccountDetailsRequest() : base("AccountDetailsRequest")
        {
        }

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new AccountDetailsResponse(response);
        }
    }

    public class ChangeUserDetailsRequest : GSTypedRequest<ChangeUserDetailsRequest, ChangeUserDetailsResponse>
    {
        public ChangeUserDetailsRequest() : base("ChangeUserDetailsRequest")
        {
        }

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new ChangeUserDetailsResponse(response);
        }

        public ChangeUserDetailsRequest SetUserName(string userName)
        {
            request.AddString("userName", userName);
            return this;
        }
    }
}
