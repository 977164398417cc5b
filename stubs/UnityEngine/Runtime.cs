// Stands in for the Unity engine's player loop. Not Unity API: a stand-in internal that keeps the
// scene's objects, runs frames of game time and calls the scripts' messages (Awake, Start, Update,
// ...) by name, non-public ones too, as the engine does.
//   FrameLength  seconds of game time per frame (not the wall clock; nothing sleeps)
//   Frame()      one frame: pending Starts, Update, Invokes, coroutines, LateUpdate, OnGUI, due
//                Destroys, then a pending Application.LoadLevel
//   Reset()      destroys everything, zeroes time, clears the registries (for tests)
//   DataPath     folder of what a device keeps (PlayerPrefs, downloads, saves): env JELLYBUBBLE_DATA
//   Objects      the scene's objects, in the order they were made; HasQuit after Application.Quit
//   Pause(p)     the device sends the app to the background (true) or back (false):
//                OnApplicationPause(p) to every script
//   FindType(n)  a loaded type by name (scenes, the player's scene-held objects)
//   SceneLoading called with a scene's name as it loads, before its script wakes (the player makes
//                there the objects that the scene holds)
//   PrefabLoading called with a Resources path and the blank prefab Resources.Load makes for it
//                (the player gives it there the size of the art that the prefab holds)
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Runtime
	{
		public static float FrameLength = 1f / 30f;
		public static string DataPath = Environment.GetEnvironmentVariable("JELLYBUBBLE_DATA") ?? "./player-data";
		public static bool HasQuit { get; private set; }
		public static int FrameCount { get; private set; }
		public static Action<string> SceneLoading;
		public static Action<string, GameObject> PrefabLoading;

		static readonly List<GameObject> objects = new List<GameObject>();
		public static IReadOnlyList<GameObject> Objects { get { return objects; } }

		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<ScriptableObject> scriptables = new List<ScriptableObject>();
		static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		internal static string pendingLevel;
		static readonly HashSet<string> levels = new HashSet<string>();

		internal class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public float at;
		}

		public static void Frame()
		{
			FrameCount++;
			Time.Advance(FrameLength);
			Input.NextFrame();
			Advertisements.Advertisement.Frame();

			// Start before the first Update, also for what a Start makes.
			bool started = true;
			while (started)
			{
				started = false;
				foreach (var mb in Behaviours())
				{
					if (mb.awoken && !mb.started && mb.isActiveAndEnabled)
					{
						mb.started = true;
						started = true;
						if (Send(mb, "Start") is IEnumerator routine)
							mb.StartCoroutine(routine);
					}
				}
			}

			Message("Update", true);

			var due = invokes.FindAll(i => i.at <= Time.time);
			due.Sort((a, b) => a.at.CompareTo(b.at));
			foreach (var inv in due)
			{
				if (!invokes.Remove(inv) || inv.owner.destroyed)
					continue;
				Send(inv.owner, inv.method);
			}

			foreach (var co in coroutines.ToArray())
			{
				if (co.done)
					coroutines.Remove(co);
				else if (co.Ready())
					co.Step();
			}
			coroutines.RemoveAll(c => c.done);

			Message("LateUpdate", true);
			Message("OnGUI", true);

			var dueDestroys = destroys.FindAll(d => d.Value <= Time.time);
			destroys.RemoveAll(d => d.Value <= Time.time);
			foreach (var d in dueDestroys)
				DestroyNow(d.Key);

			if (pendingLevel != null)
				LoadPendingLevel();
		}

		public static void Reset()
		{
			foreach (var go in objects.ToArray())
				if (go.transform.parent == null)
					DestroyNow(go);
			objects.Clear();
			foreach (var so in scriptables)
				DestroyNow(so);
			scriptables.Clear();
			coroutines.Clear();
			invokes.Clear();
			destroys.Clear();
			pendingLevel = null;
			levels.Clear();
			HasQuit = false;
			FrameCount = 0;
			SceneLoading = null;
			PrefabLoading = null;
			Time.Reset();
			Input.Reset();
			Resources.Reset();
			PlayerPrefs.Reset();
			Application.Reset();
			Social.Active = null;
			Advertisements.Advertisement.Reset();
			WWW.Servers.Clear();
			AndroidJavaObject.Devices.Clear();
		}

		public static Type FindType(string name)
		{
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				var t = asm.GetType(name, false);
				if (t != null)
					return t;
			}
			return null;
		}

		// Application.Quit: OnApplicationQuit to every script, then the player stops.
		internal static void Quit()
		{
			if (HasQuit)
				return;
			Message("OnApplicationQuit", false);
			PlayerPrefs.Save();
			HasQuit = true;
		}

		internal static void Register(GameObject go)
		{
			objects.Add(go);
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static List<MonoBehaviour> Behaviours()
		{
			var list = new List<MonoBehaviour>();
			foreach (var go in objects.ToArray())
				foreach (var c in go.components)
					if (c is MonoBehaviour mb)
						list.Add(mb);
			return list;
		}

		public static void Pause(bool paused)
		{
			Message("OnApplicationPause", false, paused);
		}

		static void Message(string name, bool startedOnly, object arg = null)
		{
			foreach (var mb in Behaviours())
				if ((mb.started || !startedOnly && mb.awoken) && !mb.destroyed && mb.isActiveAndEnabled)
					Send(mb, name, arg);
		}

		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo FindMethod(Type type, string name)
		{
			MethodInfo found;
			if (methods.TryGetValue((type, name), out found))
				return found;
			for (var t = type; t != null && found == null; t = t.BaseType)
				foreach (var m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters)
					{
						found = m;
						break;
					}
			methods[(type, name)] = found;
			return found;
		}

		// Calls a script's method by name, as the engine sends its messages. What it throws is
		// logged, as the engine does, and does not stop the frame.
		internal static object Send(object target, string name, object arg = null)
		{
			var m = FindMethod(target.GetType(), name);
			if (m == null)
				return null;
			try
			{
				return m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		// Awake when the component first becomes active, then OnEnable.
		internal static void Activate(GameObject go)
		{
			foreach (var c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || mb.destroyed)
					continue;
				if (!mb.awoken)
					Awaken(mb);
				else if (mb.enabled)
					Send(mb, "OnEnable");
			}
			foreach (var child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf)
					Activate(child.gameObject);
		}

		// The script whose Awake runs (GameObject.Find makes a prefab instance's missing parts under it).
		internal static MonoBehaviour awaking;

		internal static void Awaken(MonoBehaviour mb)
		{
			if (mb.awoken)
				return;
			mb.awoken = true;
			var outer = awaking;
			awaking = mb;
			Send(mb, "Awake");
			awaking = outer;
			if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy)
				Send(mb, "OnEnable");
		}

		internal static void Deactivate(GameObject go)
		{
			foreach (var c in go.components.ToArray())
			{
				if (c is MonoBehaviour mb && mb.awoken)
				{
					if (mb.enabled)
						Send(mb, "OnDisable");
					mb.StopAllCoroutines();
				}
			}
			foreach (var child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf)
					Deactivate(child.gameObject);
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed)
				return;
			if (obj is GameObject go)
			{
				foreach (var child in go.transform.children.ToArray())
					DestroyNow(child.gameObject);
				foreach (var c in go.components.ToArray())
					if (!(c is Transform))
						DestroyNow(c);
				go.destroyed = true;
				go.transform.destroyed = true;
				go.transform.SetParent(null, false);
				objects.Remove(go);
			}
			else if (obj is Component comp)
			{
				if (comp is Transform)
					return;
				if (comp is MonoBehaviour mb)
				{
					if (mb.awoken)
					{
						if (mb.enabled && comp.gameObject.activeInHierarchy)
							Send(mb, "OnDisable");
						Send(mb, "OnDestroy");
					}
					coroutines.RemoveAll(co => co.owner == (object)mb);
					invokes.RemoveAll(i => i.owner == (object)mb);
				}
				comp.destroyed = true;
				comp.gameObject.components.Remove(comp);
			}
			else
			{
				obj.destroyed = true;
			}
		}

		// Application.LoadLevel at the end of the frame: what is not kept (DontDestroyOnLoad,
		// HideFlags.DontSave) is destroyed, then the
		// scene is made as a root object with the component of the scene's name.
		// A script named after a scene loaded before ("LobbySceneUI") belongs to that scene's
		// objects: a placeholder of another scene does not take it.
		internal static bool OfOtherScene(Type type)
		{
			foreach (var level in levels)
				if (level != Application.loadedLevelName && type.Name.StartsWith(level))
					return true;
			return false;
		}

		static void LoadPendingLevel()
		{
			var name = pendingLevel;
			pendingLevel = null;
			foreach (var go in objects.ToArray())
				if (go.transform.parent == null && !go.keepOnLoad && (go.hideFlags & HideFlags.DontSave) != HideFlags.DontSave)
					DestroyNow(go);
			Application.loadedLevelName = name;
			levels.Add(name);
			SceneLoading?.Invoke(name);
			var scene = new GameObject(name);
			var type = FindType(name);
			if (type != null && typeof(Component).IsAssignableFrom(type))
				scene.AddComponent(type);
			else
				Debug.LogError("Scene '" + name + "' has no class of that name in the build");
		}
	}
}
