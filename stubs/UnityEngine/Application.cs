// Stands in for the Unity engine's Application (the game's build target, Android; scenes by
// LoadLevel; Quit ends the player), Debug (one line each to standard output) and PlayerPrefs (kept
// in a file under Runtime.DataPath, so a second start finds what the first saved).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		IPhonePlayer = 8,
		Android = 11,
	}

	public enum SystemLanguage
	{
		Chinese = 6,
		Dutch = 9,
		English = 10,
		French = 14,
		German = 15,
		Italian = 21,
		Japanese = 22,
		Korean = 23,
		ChineseSimplified = 40,
	}

	public enum LogType
	{
		Exception = 4,
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		internal static LogCallback logCallback;

		public static string loadedLevelName { get; internal set; } = "";

		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.Android; }
		}

		public static SystemLanguage systemLanguage
		{
			get { return SystemLanguage.English; }
		}

		// The player's frames follow it: a frame lasts 1/targetFrameRate seconds of game time (30 a
		// second when none is set, as on a phone).
		static int frameRate = -1;
		public static int targetFrameRate
		{
			get { return frameRate; }
			set
			{
				frameRate = value;
				Runtime.FrameLength = value > 0 ? 1f / value : 1f / 30f;
			}
		}

		// The folder of what the app keeps on the device: Runtime.DataPath.
		public static string persistentDataPath
		{
			get { return System.IO.Path.GetFullPath(Runtime.DataPath); }
		}

		// The scene changes at the end of the frame.
		public static void LoadLevel(string name)
		{
			Runtime.pendingLevel = name;
		}

		public static void OpenURL(string url)
		{
			Console.Out.WriteLine("OpenURL " + url);
		}

		public static void Quit()
		{
			Runtime.Quit();
		}

		// Gets the exceptions: Debug.LogException and those that escape a script's message.
		public static void RegisterLogCallback(LogCallback handler)
		{
			logCallback = handler;
		}

		internal static void Reset()
		{
			logCallback = null;
			loadedLevelName = "";
			targetFrameRate = -1;
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.Out.WriteLine(message);
		}

		public static void LogWarning(object message)
		{
			Console.Out.WriteLine("Warning: " + message);
		}

		public static void LogError(object message)
		{
			Console.Out.WriteLine("Error: " + message);
		}

		public static void LogException(Exception exception)
		{
			var stack = exception.StackTrace ?? "";
			var at = stack.Split('\n')[0].Trim();
			Console.Out.WriteLine("Exception: " + exception.GetType().Name + ": " + exception.Message + (at.Length > 0 ? " (" + at + ")" : ""));
			if (Application.logCallback != null)
				Application.logCallback(exception.GetType().Name + ": " + exception.Message, stack, LogType.Exception);
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, int> ints;

		static string FilePath
		{
			get { return Path.Combine(Runtime.DataPath, "PlayerPrefs.txt"); }
		}

		static Dictionary<string, int> Ints
		{
			get
			{
				if (ints == null)
				{
					ints = new Dictionary<string, int>();
					if (File.Exists(FilePath))
						foreach (var line in File.ReadAllLines(FilePath))
						{
							int tab = line.LastIndexOf('\t');
							int v;
							if (tab > 0 && int.TryParse(line.Substring(tab + 1), out v))
								ints[line.Substring(0, tab)] = v;
						}
				}
				return ints;
			}
		}

		public static int GetInt(string key, int defaultValue)
		{
			int v;
			return Ints.TryGetValue(key, out v) ? v : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Ints[key] = value;
		}

		public static void Save()
		{
			if (ints == null)
				return;
			Directory.CreateDirectory(Runtime.DataPath);
			var lines = new List<string>();
			foreach (var kv in ints)
				lines.Add(kv.Key + "\t" + kv.Value);
			File.WriteAllLines(FilePath, lines);
		}

		internal static void Reset()
		{
			ints = null;
		}
	}
}
