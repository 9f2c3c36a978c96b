// Stands in for the GameSparks SDK's connection: hands each request as JSON to the server stand-in (Server/GameSparksServer.cs) and gives the answers and the server's messages back on the engine's frame.
using System;
using System.Collections.Generic;
using GameSparks.Api.Messages;
using GameSparks.Core;
using UnityEngine;

namespace GameSparks
{
    public class GameSparksMessageReceivedEventArgs : EventArgs
    {
        public GameSparksMessageReceivedEventArgs(GSData message)
        {
            Message = message;
        }

        public GSData Message { get; private set; }
    }

    public static class GameSparksApi
    {
        class Pending
        {
            public string requestId;
            public string answer;
            public float timeLeft;
            public Action<GSObject> onAnswer;
        }

        internal static bool connected = true;
        static bool authenticated;
        static long lastRequestId;
        static readonly List<Pending> pending = new List<Pending>();
        static readonly Queue<string> messages = new Queue<string>();
        static GameSparksFrame frame;

        public static event EventHandler<GameSparksMessageReceivedEventArgs> GameSparksMessageReceived;

        public static bool isAuthenticated()
        {
            return authenticated;
        }

        public static void logout()
        {
            authenticated = false;
        }

        public static void connect()
        {
            connected = true;
        }

        // Answers still on their way are lost: their requests time out.
        public static void disconnect()
        {
            connected = false;
            foreach (Pending p in pending) p.answer = null;
        }

        // A new session for the next test: no answer or message on its way, connected, not logged in.
        internal static void Reset()
        {
            pending.Clear();
            messages.Clear();
            connected = true;
            authenticated = false;
        }

        internal static void Send(GSRequestData request, int timeoutSeconds, Action<GSObject> onAnswer)
        {
            Pending p = new Pending { requestId = (++lastRequestId).ToString(), timeLeft = timeoutSeconds, onAnswer = onAnswer };
            request.AddString("requestId", p.requestId);
            if (connected) p.answer = GameSparksServer.Handle(request.JSON);
            pending.Add(p);
            EnsureFrame();
        }

        internal static void Receive(string messageJson)
        {
            if (!connected) return;
            messages.Enqueue(messageJson);
            EnsureFrame();
        }

        static void EnsureFrame()
        {
            if (frame != null) return;
            GameObject go = new GameObject("GameSparks");
            UnityEngine.Object.DontDestroyOnLoad(go);
            frame = go.AddComponent<GameSparksFrame>();
        }

        // One frame: the answers that came are handed to their requests, those that waited too long get a timeout error; then the messages.
        internal static void Deliver(float deltaTime)
        {
            foreach (Pending p in pending.ToArray())
            {
                string json = p.answer;
                if (json == null)
                {
                    p.timeLeft -= deltaTime;
                    if (p.timeLeft > 0) continue;
                    json = "{\"requestId\":\"" + p.requestId + "\",\"error\":{\"error\":\"timeout\"}}";
                }
                pending.Remove(p);
                GSObject answer = new GSObject((GSData)GSJson.From(json));
                if (answer.GetString("@class") == ".AuthenticationResponse" && !answer.ContainsKey("error")) authenticated = true;
                p.onAnswer(answer);
            }
            while (messages.Count > 0)
            {
                GSData message = (GSData)GSJson.From(messages.Dequeue());
                if (message.GetString("@class") == ".ScriptMessage") message = new ScriptMessage(message);
                if (GameSparksMessageReceived != null) GameSparksMessageReceived(null, new GameSparksMessageReceivedEventArgs(message));
            }
        }
    }

    // The hidden object whose Update hands the answers over, kept across scenes.
    class GameSparksFrame : MonoBehaviour
    {
        void Update()
        {
            GameSparksApi.Deliver(Time.unscaledDeltaTime);
        }
    }
}
