// Stands in for the Adjust attribution SDK (com.adjust.sdk): the service is not here; it keeps its settings, sends nothing and never reports an attribution.
using System;
using UnityEngine;

namespace com.adjust.sdk
{
    public enum AdjustEnvironment { Sandbox, Production }

    public enum AdjustLogLevel { Info }

    public class AdjustAttribution
    {
        public string adgroup;
        public string creative;
        public string campaign;
        public string network;
    }

    public class AdjustConfig
    {
        public string appToken;
        public AdjustEnvironment environment;
        public AdjustLogLevel? logLevel;
        Action<AdjustAttribution> attributionChanged;
        Action<string> log;

        public AdjustConfig(string appToken, AdjustEnvironment environment)
        {
            this.appToken = appToken;
            this.environment = environment;
        }

        public void setAttributionChangedDelegate(Action<AdjustAttribution> attributionChangedDelegate, string sceneObjectName)
        {
            attributionChanged = attributionChangedDelegate;
        }

        public void setLogDelegate(Action<string> logDelegate)
        {
            log = logDelegate;
        }
    }

    public class Adjust : MonoBehaviour
    {
        public string appToken;
        public AdjustEnvironment environment;
        public AdjustLogLevel logLevel;
        public bool startManually;

        /// <summary>
        /// Does nothing here; in the Adjust SDK the scene object name names the GameObject that
        /// receives the native attribution callback.
        /// </summary>
        public static void start(AdjustConfig adjustConfig)
        {
        }
    }
}
