using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

namespace SSUnityGameLib
{
    /// <summary>
    /// Sends game events to the web log server: the event name and its parameters go as the query
    /// of one request, together with the device id. Nothing waits for the answer.
    /// </summary>
    public static class SSUnityGameWebLog
    {
        private const string LogUrl = "http://weblog.local/log";

        /// <summary>
        /// args are key/value pairs: Log("share_sns", "platform", "Twitter", "gold", "100"). A key
        /// without a value is sent with an empty one.
        /// </summary>
        public static void Log(string eventName, params string[] args)
        {
            var param = new Dictionary<string, object>();
            for (int i = 0; args != null && i < args.Length; i += 2)
            {
                param[args[i]] = i + 1 < args.Length ? args[i + 1] : string.Empty;
            }
            Log(eventName, param);
        }

        public static void Log(string eventName, Dictionary<string, object> param)
        {
            var sb = new StringBuilder(LogUrl);
            sb.Append("?event=").Append(Uri.EscapeDataString(eventName));
            sb.Append("&device_id=").Append(Uri.EscapeDataString(GetDeviceID()));
            if (param != null)
            {
                foreach (var pair in param)
                {
                    string value = pair.Value != null ? pair.Value.ToString() : string.Empty;
                    sb.Append('&').Append(Uri.EscapeDataString(pair.Key)).Append('=').Append(Uri.EscapeDataString(value));
                }
            }
            new WWW(sb.ToString());
        }

        public static string GetDeviceID()
        {
            return SystemInfo.deviceUniqueIdentifier;
        }
    }
}
