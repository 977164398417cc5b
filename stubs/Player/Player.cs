// The host's part: does what the Unity player does. It registers the server and device stand-ins
// (the billing store's catalogue holding the game's cash items), loads IntroScene with the objects that the code uses but never makes (each as a scene would hold
// it, as soon as its class is in the build), makes as each scene loads the objects it holds that the
// jobs read (SceneLayout; the prefabs' art sizes too), then runs frames of fixed game time and obeys
// commands, one a line, from a script file or stdin:
//   wait SECONDS | tilt X | key NAME | dump [PATH] | scene | pause | resume | quit
//   click PATH | type PATH TEXT (PATH without spaces) | touch X Y | swipe X1 Y1 X2 Y2 (screen
//   fractions, 0 0 at the bottom left): through the toolkits' stand-ins (ToolkitInput)
// Debug output and dumps go to stdout. Tests use Boot, Exec and WaitUntil in process.
//   dotnet run --project stubs/Player -- [script]
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using UnityEngine;

public static class Player
{
	// Object name, then the component classes it holds.
	static readonly string[][] SceneHeld =
	{
		new[] { "SoundManager", "SoundManager" },
		new[] { "MainGameObject", "Constants", "FPSMonitor" },
		new[] { "GooglePlayDataManager", "GooglePlayDataManager" },
		new[] { "UnityAdManager", "UnityAdManager" },
		new[] { "TnkAdManager", "TnkAdManager" },
		new[] { "FacebookManager", "FacebookManager" },
	};

	// What the scenes hold and the jobs read, made as blank objects (placeholders) when the scene
	// loads, before its script wakes: its local place and size (a blank sprite's scale, in units),
	// an NGUI widget's class and width, or hidden until its UI shows it. Art: the size of a blank
	// sprite's art (in units, which the scale multiplies), of a scene's object or, with no Scene, of
	// the prefab that Resources.Load makes for the path (a path ending in '*' a family).
	class LaidOut
	{
		public string Scene, Path, Widget;
		public Vector3? Position, Scale;
		public Vector2? Art;
		public int Width;
		public bool Hidden;
	}

	// A grid cell: MapManager.GetGridSize cuts the screen's width (7.2) into columns of half the
	// hero's width (1): 14 of them, the columns the rainbow data is laid on.
	const float Cell = 7.2f / 14;

	static readonly LaidOut[] SceneLayout =
	{
		// The ground, its top 1 above the screen's bottom (6.4 below the camera), 8 deep to catch a
		// jellyking that a shop's return puts back on it mid-fall; the pig above the jellyking.
		new LaidOut { Scene = "LobbyScene", Path = "Root/LobbyGround", Position = new Vector3(0f, -9.4f, 0f), Scale = new Vector3(7.2f, 8f, 1f) },
		new LaidOut { Scene = "LobbyScene", Path = "Root/Lobby/FlyingPig", Position = new Vector3(0f, 1f, 0f), Scale = new Vector3(2f, 2f, 1f) },
		// The chat bar in the top bar, beside its button (chat off gives the button's width to the bar).
		new LaidOut { Scene = "LobbyScene", Path = "UI Root/TopBar/ChatControl", Widget = "UIWidget", Width = 600 },
		new LaidOut { Scene = "LobbyScene", Path = "UI Root/TopBar/ChatControl/BtnChat", Widget = "UIWidget", Width = 80 },
		new LaidOut { Scene = "LobbyScene", Path = "UI Root/TopBar/ChatControl/MiniChatBar", Widget = "UIWidget", Width = 521 },
		new LaidOut { Scene = "LobbyScene", Path = "UI Root/TopBar/ChatControl/MiniChatBar/Bg", Widget = "UISprite", Width = 521 },
		new LaidOut { Scene = "LobbyScene", Path = "UI Root/TopBar/ChatControl/MiniChatBar/Txt", Widget = "UILabel", Width = 521 },
		// The gold shop's and the quiz's bars, shown when they open.
		new LaidOut { Scene = "LobbyScene", Path = "UI Root/TopBar/GoldShop", Hidden = true },
		new LaidOut { Scene = "LobbyScene", Path = "UI Root/ClientArea/GoldShop", Hidden = true },
		new LaidOut { Scene = "LobbyScene", Path = "UI Root/BottomBar/GoldShop", Hidden = true },
		new LaidOut { Scene = "LobbyScene", Path = "UI Root/TopBar/QuizMain", Hidden = true },
		new LaidOut { Scene = "LobbyScene", Path = "UI Root/ClientArea/QuizMain", Hidden = true },
		new LaidOut { Scene = "LobbyScene", Path = "UI Root/TopBar/QuizGame", Hidden = true },
		new LaidOut { Scene = "LobbyScene", Path = "UI Root/ClientArea/QuizGame", Hidden = true },
		new LaidOut { Scene = "LobbyScene", Path = "UI Root/BottomBar/QuizGame", Hidden = true },
		// The in-game tutorial's picture and dialog, shown by the tutorial of the first runs.
		new LaidOut { Scene = "MainScene", Path = "Root/Tutorial", Hidden = true },
		new LaidOut { Scene = "MainScene", Path = "UI Root/DialogTutorial", Hidden = true },
		// The run's art, as the code that reads it implies:
		// - the hero: its width makes the grid (Cell).
		// - the start blocks: MapTerrain.OnGenerateNormal stands the two at x = +-3.59, where each
		//   reaches the middle from the screen's edge (14 cells), with their bottom 1.4 below the
		//   section's (10 high, its bottom at the screen's, -6.4); the hit test finds a block by its
		//   centre in the section (MapTerrain.Regenerate's spatial sets), so they are more than 2.8
		//   high (6 cells), their top above the line that Jellyking's scroll check drops the hero under.
		// - the blocks: a cell high, as MapTerrain lays a block's rect before its art is known, and a
		//   whole number of cells wide (InsertEnemy and InsertItem count them): the hero's two and one
		//   more, so that a ghost patrols a cell each way (DecideMovableObjectRange: half the block's
		//   width less half its own).
		// - enemies and items: a cell, as InsertEnemy and InsertItem put each on a cell of its own and
		//   rest it on the block by its height; the hit tests read them.
		new LaidOut { Scene = "MainScene", Path = "Root/Jellyking", Art = new Vector2(1f, 1f) },
		new LaidOut { Path = "Map/Block_start", Art = new Vector2(14 * Cell, 6 * Cell) },
		new LaidOut { Path = "Map/Block_*", Art = new Vector2(3 * Cell, Cell) },
		new LaidOut { Path = "Enemy/*", Art = new Vector2(Cell, Cell) },
		new LaidOut { Path = "Item/*", Art = new Vector2(Cell, Cell) },
	};

	static void HoldScene(string scene)
	{
		foreach (var held in SceneLayout)
		{
			if (held.Scene != scene)
				continue;
			var go = GameObject.Find(held.Path);
			if (held.Position.HasValue)
				go.transform.localPosition = held.Position.Value;
			if (held.Scale.HasValue)
				go.transform.localScale = held.Scale.Value;
			if (held.Widget != null)
				((UIWidget)go.AddComponent(Runtime.FindType(held.Widget))).width = held.Width;
			if (held.Art.HasValue)
				go.artSize = held.Art.Value;
			if (held.Hidden)
				go.SetActive(false);
		}
	}

	static void HoldPrefab(string path, GameObject prefab)
	{
		foreach (var held in SceneLayout)
			if (held.Scene == null && (held.Path.EndsWith("*") ? path.StartsWith(held.Path.TrimEnd('*')) : path == held.Path))
			{
				prefab.artSize = held.Art.Value;
				return;
			}
	}

	// The servers' folder (the ranking server's rows), which outlives the player and is shared by
	// every device: env JELLYBUBBLE_SERVERS.
	public static string ServerPath = Environment.GetEnvironmentVariable("JELLYBUBBLE_SERVERS") ?? "./server-data";

	public static int Main(string[] args)
	{
		Boot(null);
		var input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		string line;
		while (!Runtime.HasQuit && (line = input.ReadLine()) != null)
			Exec(line);
		if (!Runtime.HasQuit)
			Application.Quit();
		return 0;
	}

	// dataPath: the device's folder (PlayerPrefs, downloads, saves); null keeps Runtime.DataPath.
	public static void Boot(string dataPath)
	{
		if (dataPath != null)
			Runtime.DataPath = dataPath;
		foreach (var name in new[] { "Assembly-CSharp", "Toolkits", "SDKs" })
			Assembly.Load(name);
		Runtime.Reset();
		StartStaticsAfresh(Assembly.Load("Assembly-CSharp"));
		Runtime.SceneLoading = HoldScene;
		Runtime.PrefabLoading = HoldPrefab;

		Servers.TimeServer.Register();
		Servers.RankingServer.Register(ServerPath);
		Servers.ChatServer.Register();
		Devices.BillingDevice.Register();
		Servers.PatchServer.Register(Path.Combine(AppContext.BaseDirectory, "CommonData"));
		FillStore(Path.Combine(AppContext.BaseDirectory, "CommonData"));
		Servers.WebLogServer.Register();
		Devices.PushDevice.Register();
		Devices.WebViewDevice.Register();
		Devices.ActivityDevice.Register();

		Application.LoadLevel("IntroScene");
		Runtime.Frame();
		foreach (var held in SceneHeld)
		{
			GameObject go = null;
			for (int i = 1; i < held.Length; i++)
			{
				var type = Runtime.FindType(held[i]);
				if (type == null)
					continue;
				if (go == null)
					go = new GameObject(held[0]);
				go.AddComponent(type);
			}
		}
	}

	// The store's console holds the game's products: its cash items, at their Play Store ids and
	// prices, as the game's makers registered them there.
	static void FillStore(string commonData)
	{
		using (var file = File.OpenRead(Path.Combine(commonData, "gamedata.pb")))
		{
			var data = (Protocol.MsgGameData)new Protocol.Serializer().Deserialize(file, null, typeof(Protocol.MsgGameData));
			foreach (var item in data.cashItem)
				Devices.BillingDevice.AddProduct(item.playStoreId, item.quantity + " Diamonds", item.playStorePrice);
		}
	}

	// A start is a new process: the game's static fields get their first values again (a test may
	// boot more than once in one process). Each is cleared, then the type's static initializer is
	// run again; reflection will not run one twice, so a small emitted method calls it.
	static void StartStaticsAfresh(Assembly game)
	{
		const BindingFlags statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		foreach (var type in game.GetTypes())
		{
			if (type.ContainsGenericParameters)
				continue;
			bool mutable = false;
			foreach (var field in type.GetFields(statics))
			{
				if (field.IsLiteral || field.IsInitOnly)
					continue;
				field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
				mutable = true;
			}
			if (mutable && type.TypeInitializer != null)
			{
				var rerun = new DynamicMethod("StartAfresh", null, Type.EmptyTypes, type.Module, true);
				var il = rerun.GetILGenerator();
				il.Emit(OpCodes.Call, type.TypeInitializer);
				il.Emit(OpCodes.Ret);
				((Action)rerun.CreateDelegate(typeof(Action)))();
			}
		}
	}

	// Runs one command line; returns what was printed meanwhile (it is printed too).
	public static string Exec(string commandLine)
	{
		var original = Console.Out;
		var captured = new StringWriter();
		Console.SetOut(new Tee(original, captured));
		try
		{
			Run(commandLine.Trim());
		}
		catch (Exception e)
		{
			Console.Out.WriteLine("Error: " + commandLine + ": " + e.Message);
		}
		finally
		{
			Console.SetOut(original);
		}
		return captured.ToString();
	}

	// Runs frames until the condition holds or maxSeconds of game time have passed.
	public static bool WaitUntil(Func<bool> condition, float maxSeconds)
	{
		float end = Time.realtimeSinceStartup + maxSeconds;
		while (!condition())
		{
			if (Runtime.HasQuit || Time.realtimeSinceStartup >= end)
				return false;
			Runtime.Frame();
		}
		return true;
	}

	static void Run(string line)
	{
		if (line.Length == 0 || line.StartsWith("#"))
			return;
		var words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		var rest = words.Length > 1 ? line.Substring(words[0].Length).Trim() : "";
		switch (words[0])
		{
			case "wait":
				float seconds = Number(words[1]);
				WaitUntil(() => false, seconds);
				break;
			case "tilt":
				var a = Input.acceleration;
				Input.acceleration = new Vector3(Number(words[1]), a.y, a.z);
				break;
			case "key":
				Input.SetKeyDown((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
				Runtime.Frame();
				break;
			case "dump":
				if (rest.Length == 0)
				{
					foreach (var go in Runtime.Objects)
						if (go.transform.parent == null && go.activeSelf)
							Dump(go, 0);
				}
				else
				{
					var found = FindActive(rest);
					if (found == null)
						Console.Out.WriteLine("No active object " + rest);
					else
						Dump(found, 0);
				}
				break;
			case "pause":
			case "resume":
				Runtime.Pause(words[0] == "pause");
				break;
			case "scene":
				Console.Out.WriteLine(Application.loadedLevelName);
				break;
			case "quit":
				Application.Quit();
				break;
			case "click":
				if (!ToolkitInput.Click(rest))
					Console.Out.WriteLine("No active object " + rest);
				break;
			case "type":
				var text = words.Length > 2 ? rest.Substring(words[1].Length).Trim() : "";
				if (!ToolkitInput.Type(words[1], text))
					Console.Out.WriteLine("No active enabled input " + words[1]);
				break;
			case "touch":
				ToolkitInput.Touch(Number(words[1]), Number(words[2]));
				break;
			case "swipe":
				ToolkitInput.Swipe(Number(words[1]), Number(words[2]), Number(words[3]), Number(words[4]));
				break;
			default:
				Console.Out.WriteLine("Unknown command: " + line);
				break;
		}
	}

	static float Number(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	// The active object whose path ends with path; none is made.
	public static GameObject FindActive(string path)
	{
		foreach (var go in Runtime.Objects)
			if (go.activeInHierarchy && ("/" + PathOf(go)).EndsWith("/" + path.TrimStart('/')))
				return go;
		return null;
	}

	public static string PathOf(GameObject go)
	{
		var path = go.name;
		for (var t = go.transform.parent; t != null; t = t.parent)
			path = t.name + "/" + path;
		return path;
	}

	static void Dump(GameObject go, int depth)
	{
		Console.Out.WriteLine(new string(' ', depth * 2) + go.name + " " + go.transform.position + Describe(go));
		foreach (Transform child in go.transform)
			if (child.gameObject.activeSelf)
				Dump(child.gameObject, depth + 1);
	}

	// What a person would see of the object besides its place (sprites; labels' text and NGUI
	// sprite names through the toolkits' stand-ins), and hear: a sound started and not stopped.
	static string Describe(GameObject go)
	{
		var sb = new StringBuilder(ToolkitInput.Describe(go));
		foreach (var sr in go.transform.GetComponentsInChildren<SpriteRenderer>(true))
			if (sr.gameObject == go && sr.sprite != null)
				sb.Append(" sprite=" + sr.sprite.name);
		foreach (var source in go.transform.GetComponentsInChildren<AudioSource>(true))
			if (source.gameObject == go && source.playing)
				sb.Append(" playing=" + source.clip?.name);
		return sb.ToString();
	}

	// Writes to the console and to the capture of Exec.
	class Tee : TextWriter
	{
		readonly TextWriter a, b;

		public Tee(TextWriter a, TextWriter b)
		{
			this.a = a;
			this.b = b;
		}

		public override Encoding Encoding
		{
			get { return a.Encoding; }
		}

		public override void Write(char value)
		{
			a.Write(value);
			b.Write(value);
		}

		public override void Write(string value)
		{
			a.Write(value);
			b.Write(value);
		}

		public override void Flush()
		{
			a.Flush();
		}
	}
}
