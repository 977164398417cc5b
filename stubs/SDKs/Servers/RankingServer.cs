// Stands in for the ranking server that RankingManager asks (002_JellyBubble/src/RankingManager.cs):
//   GET http://api.ranking.example/ranking/score?user_id=&nick=&score=&comment=&avatar=
//       keeps the user's row (the score as sent, with nick, comment and avatar uid) -> {"result": "ok"}
//   GET http://api.ranking.example/ranking/reset?user_id=   the user's score back to 0 -> {"result": "ok"}
//   GET http://api.ranking.example/ranking/list?user_id=&count=
//       -> {"top": [row...], "me": row or null}, row = {"rank", "score", "nick", "comment", "avatar"}
// Rows with a score above 0 are ranked by score, the earlier score first on a tie; a row at 0 has
// rank 0. The rows are kept in ranking.json in the server's folder given to Register (read there,
// written at each change), so they outlive the player and are shared by every device; answers are
// computed in process through the engine's WWW.Servers, nothing leaves the machine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Servers
{
	public static class RankingServer
	{
		public const string Host = "api.ranking.example";

		class Row
		{
			public string userId;
			public string nick = string.Empty;
			public string comment = string.Empty;
			public string avatar = string.Empty;
			public uint score;
			public long order;
		}

		static Dictionary<string, Row> rows = new Dictionary<string, Row>();
		static long submits;
		static string file;

		public static void Register(string folder)
		{
			file = Path.Combine(folder, "ranking.json");
			var kept = File.Exists(file) ? JsonConvert.DeserializeObject<List<Row>>(File.ReadAllText(file)) : new List<Row>();
			rows = kept.ToDictionary(r => r.userId);
			submits = kept.Count > 0 ? kept.Max(r => r.order) : 0;
			WWW.Servers[Host] = Answer;
		}

		static void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, JsonConvert.SerializeObject(rows.Values));
		}

		static byte[] Answer(string url)
		{
			var uri = new Uri(url);
			var query = new Dictionary<string, string>();
			foreach (var pair in uri.Query.TrimStart('?').Split('&'))
			{
				int eq = pair.IndexOf('=');
				if (eq > 0)
					query[pair.Substring(0, eq)] = Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
			}
			string userId;
			if (!query.TryGetValue("user_id", out userId) || userId.Length == 0)
				return null;

			JObject answer;
			Row row;
			switch (uri.AbsolutePath.TrimEnd('/'))
			{
				case "/ranking/score":
					uint score;
					if (!query.ContainsKey("score") || !uint.TryParse(query["score"], NumberStyles.None, CultureInfo.InvariantCulture, out score))
						return null;
					if (!rows.TryGetValue(userId, out row))
						rows[userId] = row = new Row { userId = userId };
					row.nick = Get(query, "nick");
					row.comment = Get(query, "comment");
					row.avatar = Get(query, "avatar");
					if (row.score != score)
						row.order = ++submits;
					row.score = score;
					Save();
					answer = new JObject { ["result"] = "ok" };
					break;
				case "/ranking/reset":
					if (rows.TryGetValue(userId, out row))
					{
						row.score = 0;
						Save();
					}
					answer = new JObject { ["result"] = "ok" };
					break;
				case "/ranking/list":
					int count;
					if (!int.TryParse(Get(query, "count"), NumberStyles.None, CultureInfo.InvariantCulture, out count))
						count = 100;
					var ranked = rows.Values.Where(r => r.score > 0).OrderByDescending(r => r.score).ThenBy(r => r.order).ToList();
					var top = new JArray();
					for (int i = 0; i < ranked.Count && i < count; i++)
						top.Add(ToJson(ranked[i], i + 1));
					answer = new JObject { ["top"] = top };
					if (rows.TryGetValue(userId, out row))
						answer["me"] = ToJson(row, row.score > 0 ? ranked.IndexOf(row) + 1 : 0);
					else
						answer["me"] = JValue.CreateNull();
					break;
				default:
					return null;
			}
			return Encoding.UTF8.GetBytes(answer.ToString());
		}

		static string Get(Dictionary<string, string> query, string key)
		{
			string value;
			return query.TryGetValue(key, out value) ? value : string.Empty;
		}

		static JObject ToJson(Row row, int rank)
		{
			return new JObject
			{
				["rank"] = rank,
				["score"] = row.score,
				["nick"] = row.nick,
				["comment"] = row.comment,
				["avatar"] = row.avatar,
			};
		}
	}
}
