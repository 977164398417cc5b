// Stands in for the chat server that JJChatManager talks to over socket.io (Clover.SSChatCompo,
// ws://api.chat.example/...), answering in process through SocketIOComponent.Servers:
//   "join" {appName, domain, room?, identifier, name}: joins room "appName::domain::NNNN" (with no
//       room, the lowest channel below RoomLimit members; identifier "0" gets a fresh one) ->
//       "join" {room, identifier} to the socket, "members" {members: [{identifier, name}...]} to
//       everyone in the room
//   "moveRoom" {room "NNNN"}: leaves its room ("left" {identifier, name} and "members" to those
//       left there), joins that channel of the same app and domain, answered as "join"
//   "chat" {msg, metadata}: with the sender's identifier and name added, "echoRecv" to the sender
//       and "chat" to the others in its room
//   "close": leaves its room.
// The rooms live in memory from Register on; nothing leaves the machine.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using SocketIO;

namespace Servers
{
	public static class ChatServer
	{
		public const string Host = "api.chat.example";
		public const int RoomLimit = 100;

		class Member
		{
			public SocketIOComponent socket;
			public string appName = string.Empty;
			public string domain = string.Empty;
			public string identifier = string.Empty;
			public string name = string.Empty;
			public string room;
		}

		static Dictionary<SocketIOComponent, Member> members = new Dictionary<SocketIOComponent, Member>();
		static int issuedIds;

		public static void Register()
		{
			members = new Dictionary<SocketIOComponent, Member>();
			issuedIds = 0;
			SocketIOComponent.Servers[Host] = Handle;
		}

		static void Handle(SocketIOComponent socket, SocketIOEvent e)
		{
			Member member;
			if (e.name == "open")
			{
				members[socket] = new Member { socket = socket };
				return;
			}
			if (!members.TryGetValue(socket, out member))
				return;
			var data = e.data != null ? JObject.Parse(e.data.ToString()) : new JObject();
			switch (e.name)
			{
				case "close":
					Leave(member);
					members.Remove(socket);
					break;
				case "join":
					member.appName = (string)data["appName"] ?? string.Empty;
					member.domain = (string)data["domain"] ?? string.Empty;
					member.name = (string)data["name"] ?? string.Empty;
					member.identifier = (string)data["identifier"] ?? "0";
					if (member.identifier == "0" || member.identifier.Length == 0)
						member.identifier = (++issuedIds).ToString();
					Join(member, (string)data["room"]);
					break;
				case "moveRoom":
					if (member.room != null && data["room"] != null)
						Join(member, (string)data["room"]);
					break;
				case "chat":
					if (member.room == null)
						break;
					data["identifier"] = member.identifier;
					data["name"] = member.name;
					foreach (var other in InRoom(member.room))
						Send(other, other == member ? "echoRecv" : "chat", data);
					break;
			}
		}

		// Channel: "NNNN"; null picks the lowest channel that has room.
		static void Join(Member member, string channel)
		{
			string prefix = member.appName + "::" + member.domain + "::";
			if (channel == null)
			{
				int n = 1;
				while (InRoom(prefix + n.ToString("D4")).Count >= RoomLimit)
					n++;
				channel = n.ToString("D4");
			}
			Leave(member);
			member.room = prefix + channel;
			Send(member, "join", new JObject { ["room"] = member.room, ["identifier"] = member.identifier });
			SendMembers(member.room);
		}

		static void Leave(Member member)
		{
			if (member.room == null)
				return;
			string room = member.room;
			member.room = null;
			foreach (var other in InRoom(room))
				Send(other, "left", new JObject { ["identifier"] = member.identifier, ["name"] = member.name });
			SendMembers(room);
		}

		static void SendMembers(string room)
		{
			var inRoom = InRoom(room);
			var list = new JArray();
			foreach (var m in inRoom)
				list.Add(new JObject { ["identifier"] = m.identifier, ["name"] = m.name });
			foreach (var m in inRoom)
				Send(m, "members", new JObject { ["members"] = list });
		}

		static List<Member> InRoom(string room)
		{
			var found = new List<Member>();
			foreach (var m in members.Values)
				if (m.room == room)
					found.Add(m);
			return found;
		}

		static void Send(Member member, string ev, JObject data)
		{
			member.socket.Receive(ev, new JSONObject(data.ToString()));
		}
	}
}
