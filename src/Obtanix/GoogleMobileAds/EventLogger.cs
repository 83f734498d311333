/*
 * Debug logger that prefixes each message with the name of its type argument and can be switched
 * off per instance.
 */
using System.Text;
using UnityEngine;

namespace Obtanix.GoogleMobileAds
{
    public class EventLogger<T>
    {
        private static readonly string ObjectName;

        static EventLogger()
        {
            // A static constructor runs once per closed generic type, so EventLogger<AdBanner> and
            // EventLogger<AdInterstitial> each get their own name.
            ObjectName = typeof(T).Name;
        }

        private readonly bool _enabled = true;

        public EventLogger(bool enabled)
        {
            _enabled = enabled;
        }

        private void LogCore(string message)
        {
            if (!_enabled)
            {
                return;
            }
            Debug.Log(string.Format("{0} : {1}", ObjectName, message));
        }

        public void Log(string message)
        {
            LogCore(message);
        }

        /// <summary>
        /// With args "a" and 3 this logs "msg --&gt; a, 3"; a null element is logged as "null".
        /// </summary>
        public void Log(string message, params object[] args)
        {
            // Checked here as well as in LogCore, so a disabled logger skips building the string.
            if (!_enabled)
            {
                return;
            }

            var stb = new StringBuilder();
            stb.Append(message);
            // With no args the loop does nothing and only the message is logged.
            for (int i = 0; i < args.Length; i++)
            {
                if (i == 0)
                {
                    stb.Append(" --> ");
                }

                stb.Append(args[i] ?? "null");

                if (i < args.Length - 1)
                {
                    stb.Append(", ");
                }
            }


            LogCore(stb.ToString());
        }
    }
}
