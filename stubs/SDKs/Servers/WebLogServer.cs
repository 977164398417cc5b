// Stand-in for the web log server (host "weblog.local") that SSUnityGameWebLog sends game events
// to, answering in process through UnityEngine.WWW.Servers: each event is printed as one line,
// "[weblog] EVENT key=value ...".
using System;
using System.Text;
using UnityEngine;

namespace Servers
{
	public static class WebLogServer
	{
		public const string Host = "weblog.local";

		public static void Register()
		{
			WWW.Servers[Host] = Handle;
		}

		static byte[] Handle(string url)
		{
			var uri = new Uri(url);
			if (uri.AbsolutePath != "/log")
				return null;
			var line = new StringBuilder("[weblog]");
			foreach (string pair in uri.Query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				string key = Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq));
				string value = eq < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(eq + 1)).Replace("\n", "\\n");
				if (key == "event")
					line.Append(' ').Append(value);
				else
					line.Append(' ').Append(key).Append('=').Append(value);
			}
			Console.WriteLine(line.ToString());
			return Encoding.UTF8.GetBytes("{\"result\":0}");
		}
	}
}
