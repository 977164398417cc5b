// Stands in for the Unity SocketIO library's client (SocketIO.SocketIOComponent, SocketIOEvent).
// Nothing leaves the machine: a socket talks to the in-process server stand-in registered for the
// host of its url in SocketIOComponent.Servers (a stand-in internal: host -> handler(socket, event),
// given each event the socket emits, after "open" on Connect and before "close" on Close). The
// server answers with socket.Receive(name, data). Events go both ways as JSON text, and the socket
// hands what it received to its listeners (On) in its Update, as the library does on the main
// thread. With no server for the host, Connect gets "error".
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SocketIO
{
	public class SocketIOEvent
	{
		public string name { get; set; }

		public JSONObject data { get; set; }

		public SocketIOEvent(string name, JSONObject data = null)
		{
			this.name = name;
			this.data = data;
		}
	}

	public class SocketIOComponent : MonoBehaviour
	{
		public static readonly Dictionary<string, Action<SocketIOComponent, SocketIOEvent>> Servers = new Dictionary<string, Action<SocketIOComponent, SocketIOEvent>>();

		public string url;

		readonly Dictionary<string, List<Action<SocketIOEvent>>> handlers = new Dictionary<string, List<Action<SocketIOEvent>>>();
		readonly Queue<SocketIOEvent> received = new Queue<SocketIOEvent>();
		Action<SocketIOComponent, SocketIOEvent> server;

		public bool IsConnected { get; private set; }

		public void Connect()
		{
			Uri uri;
			if (IsConnected)
				return;
			if (url == null || !Uri.TryCreate(url, UriKind.Absolute, out uri) || !Servers.TryGetValue(uri.Host, out server))
			{
				Receive("error", null);
				return;
			}
			IsConnected = true;
			Receive("open", null);
			server(this, new SocketIOEvent("open"));
		}

		public void Close()
		{
			if (!IsConnected)
				return;
			server(this, new SocketIOEvent("close"));
			IsConnected = false;
			server = null;
			Receive("close", null);
		}

		public void Emit(string ev, JSONObject data)
		{
			if (IsConnected)
				server(this, new SocketIOEvent(ev, Copy(data)));
		}

		// What the server sends this socket; its listeners get it in the next Update.
		public void Receive(string ev, JSONObject data)
		{
			received.Enqueue(new SocketIOEvent(ev, Copy(data)));
		}

		public void On(string ev, Action<SocketIOEvent> callback)
		{
			List<Action<SocketIOEvent>> list;
			if (!handlers.TryGetValue(ev, out list))
				handlers[ev] = list = new List<Action<SocketIOEvent>>();
			list.Add(callback);
		}

		void Update()
		{
			while (received.Count > 0)
			{
				var e = received.Dequeue();
				List<Action<SocketIOEvent>> list;
				if (handlers.TryGetValue(e.name, out list))
					foreach (var callback in list.ToArray())
						callback(e);
			}
		}

		// The wire carries text: neither side keeps the other's object.
		static JSONObject Copy(JSONObject data)
		{
			return data == null ? null : new JSONObject(data.ToString());
		}
	}
}
