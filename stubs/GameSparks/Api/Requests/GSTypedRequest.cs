// Stands in for GameSparks' GSTypedRequest: a request of one kind ("@class"), its fields in `request`, sent to the server; the answer comes back to the callback on the engine's frame.
using System;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
    public abstract class GSTypedRequest<TRequest, TResponse> where TRequest : GSTypedRequest<TRequest, TResponse> where TResponse : GSTypedResponse
    {
        const int DefaultTimeoutSeconds = 5;

        protected readonly GSRequestData request = new GSRequestData();

        protected GSTypedRequest(string requestType)
        {
            request.AddString("@class", "." + requestType);
        }

        protected abstract GSTypedResponse BuildResponse(GSObject response);

        public void Send(Action<TResponse> callback)
        {
            Send(callback, DefaultTimeoutSeconds);
        }

        public void Send(Action<TResponse> callback, int timeoutSeconds)
        {
            GameSparksApi.Send(request, timeoutSeconds, answer =>
            {
                if (callback != null) callback((TResponse)BuildResponse(answer));
            });
        }
    }
}
