// Stands in for the Unity engine's WWW. Nothing leaves the machine: a request goes to the in-process
// server stand-in registered for its host in WWW.Servers (a stand-in internal: host -> handler(url)
// giving the response body, or null for "not found"). An unknown host sets error. The answer is
// there from the next frame on (isDone), when a coroutine that yielded the WWW resumes.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		public static readonly Dictionary<string, Func<string, byte[]>> Servers = new Dictionary<string, Func<string, byte[]>>();

		readonly int frame;
		readonly byte[] body;
		readonly string failure;

		public WWW(string url)
		{
			frame = Runtime.FrameCount;
			Uri uri;
			Func<string, byte[]> server;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
				failure = "Malformed URL: " + url;
			else if (!Servers.TryGetValue(uri.Host, out server))
				failure = "Cannot resolve destination host: " + uri.Host;
			else
			{
				try
				{
					body = server(url);
					if (body == null)
						failure = "404 Not Found";
				}
				catch (Exception e)
				{
					failure = "500 Internal Server Error: " + e.Message;
				}
			}
		}

		public bool isDone
		{
			get { return Runtime.FrameCount > frame; }
		}

		public string error
		{
			get { return isDone ? failure : null; }
		}

		public byte[] bytes
		{
			get { return isDone && body != null ? body : new byte[0]; }
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(bytes); }
		}

		public void Dispose()
		{
		}
	}
}
