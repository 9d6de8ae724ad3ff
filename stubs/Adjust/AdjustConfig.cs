// Stand-in for com.adjust.sdk.AdjustConfig (Adjust attribution SDK): start settings, with the SDK log sent to the log delegate.
using System;
using UnityEngine;

namespace com.adjust.sdk
{
    public class AdjustConfig
    {
        private Action<string> _logDelegate;

        public AdjustConfig(string appToken, AdjustEnvironment environment, bool allowSuppressLogLevel)
        {
            AppToken = appToken;
            Environment = environment;
        }

        /// <summary>Stand-in only: what the config was given, for tests to read back.</summary>
        public string AppToken { get; }
        public AdjustEnvironment Environment { get; }

        public void setLogLevel(AdjustLogLevel logLevel)
        {
        }

        public void setLogDelegate(Action<string> logDelegate)
        {
            _logDelegate = logDelegate;
        }

        /// <summary>SDK messages go to the log delegate when one is set, otherwise to the console.</summary>
        internal void Log(string message)
        {
            if (_logDelegate != null)
            {
                _logDelegate(message);
            }
            else
            {
                Debug.Log(message);
            }
        }
    }
}
