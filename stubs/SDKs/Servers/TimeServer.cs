// Stands in for the time service that LoginManager.CheckServerTime asks (LoginManager.cs:555-590):
// GET http://api.timeservice.example/adhoc/info/datetime/?tz_offset=SECONDS answers
// {"now": "yyyy-MM-dd HH:mm:ss"}, this machine's clock (UTC) moved by the offset asked for.
// Answers in process through the engine's WWW.Servers; nothing leaves the machine.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace Servers
{
	public static class TimeServer
	{
		public const string Host = "api.timeservice.example";

		public static void Register()
		{
			WWW.Servers[Host] = Answer;
		}

		static byte[] Answer(string url)
		{
			var uri = new Uri(url);
			if (uri.AbsolutePath.TrimEnd('/') != "/adhoc/info/datetime")
				return null;
			double offset = 0;
			foreach (var pair in uri.Query.TrimStart('?').Split('&'))
			{
				var kv = pair.Split('=');
				if (kv.Length == 2 && kv[0] == "tz_offset")
					double.TryParse(Uri.UnescapeDataString(kv[1]), NumberStyles.Float, CultureInfo.InvariantCulture, out offset);
			}
			var now = DateTime.UtcNow.AddSeconds(offset);
			return Encoding.UTF8.GetBytes("{\"now\": \"" + now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "\"}");
		}
	}
}
