// Stand-in for the patch and resource server the game's patcher talks to (host "patch.local"),
// answering in process through UnityEngine.WWW.Servers. It serves the files of one folder (the
// game's Resources/CommonData): "/filelist" answers {"file":[{"name","url","md5"}]} computed from
// the files themselves, "/files/NAME" answers the bytes of NAME.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Newtonsoft.Json;
using UnityEngine;

namespace Servers
{
	public static class PatchServer
	{
		public const string Host = "patch.local";

		static string root;

		public static void Register(string folder)
		{
			root = folder;
			WWW.Servers[Host] = Handle;
		}

		static byte[] Handle(string url)
		{
			string path = new Uri(url).AbsolutePath;
			if (path == "/filelist")
			{
				var files = new List<Dictionary<string, string>>();
				foreach (string file in Directory.GetFiles(root))
				{
					string name = Path.GetFileName(file);
					files.Add(new Dictionary<string, string> {
						{ "name", name },
						{ "url", "http://" + Host + "/files/" + Uri.EscapeDataString(name) },
						{ "md5", Convert.ToHexString(MD5.HashData(File.ReadAllBytes(file))).ToLowerInvariant() },
					});
				}
				files.Sort((a, b) => string.CompareOrdinal(a["name"], b["name"]));
				return System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { file = files }));
			}
			if (path.StartsWith("/files/"))
			{
				string file = Path.Combine(root, Path.GetFileName(Uri.UnescapeDataString(path.Substring("/files/".Length))));
				return File.Exists(file) ? File.ReadAllBytes(file) : null;
			}
			return null;
		}
	}
}
