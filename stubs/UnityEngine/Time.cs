// Stands in for the Unity engine's Time, Input, Screen, SleepTimeout and SystemInfo. Time is the
// game's own: each frame lasts Runtime.FrameLength, scaled by timeScale; nothing reads the clock.
// Input is set by the player (tilt, key); the screen is a fixed phone-sized one.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static float realtimeSinceStartup { get; private set; }

		internal static void Advance(float frameLength)
		{
			deltaTime = frameLength * timeScale;
			time += deltaTime;
			realtimeSinceStartup += frameLength;
		}

		internal static void Reset()
		{
			deltaTime = 0f;
			time = 0f;
			timeScale = 1f;
			realtimeSinceStartup = 0f;
		}
	}

	public enum KeyCode
	{
		Return = 13,
		Escape = 27,
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> pending = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

		public static Vector3 acceleration { get; set; }

		public static bool GetKeyDown(KeyCode key)
		{
			return down.Contains(key);
		}

		// Stand-in internal (the player's `key`): GetKeyDown is true for the next frame only.
		public static void SetKeyDown(KeyCode key)
		{
			pending.Add(key);
		}

		internal static void NextFrame()
		{
			down.Clear();
			down.UnionWith(pending);
			pending.Clear();
		}

		internal static void Reset()
		{
			pending.Clear();
			down.Clear();
			acceleration = new Vector3();
		}
	}

	public static class Screen
	{
		public static int width
		{
			get { return 720; }
		}

		public static int height
		{
			get { return 1280; }
		}

		public static float dpi
		{
			get { return 320f; }
		}

		public static bool fullScreen { get; set; } = true;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "Stand-in Phone"; } }
		// One id per device, that is per data folder.
		public static string deviceUniqueIdentifier
		{
			get { return System.Convert.ToHexString(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(Application.persistentDataPath))).ToLowerInvariant(); }
		}
		public static string operatingSystem { get { return "Android OS (stand-in)"; } }
		public static string processorType { get { return "ARMv7"; } }
		public static int processorCount { get { return 4; } }
		public static int systemMemorySize { get { return 2048; } }
		public static string graphicsDeviceName { get { return "Stand-in GPU"; } }
		public static string graphicsDeviceVendor { get { return "Stand-in"; } }
		public static int graphicsDeviceVendorID { get { return 0; } }
		public static int graphicsDeviceID { get { return 0; } }
		public static string graphicsDeviceVersion { get { return "OpenGL ES 2.0"; } }
		public static int graphicsMemorySize { get { return 512; } }
		public static int graphicsPixelFillrate { get { return -1; } }
		public static int graphicsShaderLevel { get { return 30; } }
	}
}
