// Stands in for the Unity engine's GameObject: components, activation, Find by name or path, and
// SendMessage. Scenes are not written here, so a path that Find asks for and no object holds is
// made then as a blank placeholder object, and a component asked of a placeholder with
// GetComponent is added to it then (not a script of another scene: Runtime.OfOtherScene).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1,
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelf_ = true;
		internal bool inScene;
		internal bool placeholder;
		internal bool instance;
		internal bool keepOnLoad;
		internal Vector2 artSize = new Vector2(1f, 1f);
		readonly Transform _transform;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, true)
		{
			Runtime.Register(this);
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (var t in components)
				AddComponent(t);
		}

		// Not yet (or never) in the scene: copies being built, and the assets Resources gives.
		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			this.inScene = inScene;
			_transform = new Transform();
			_transform.gameObject = this;
			components.Add(_transform);
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }

		public bool activeSelf
		{
			get { return activeSelf_; }
			internal set { activeSelf_ = value; }
		}

		public bool activeInHierarchy
		{
			get { return activeSelf_ && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (activeSelf_ == value)
				return;
			bool was = activeInHierarchy;
			activeSelf_ = value;
			if (!inScene || destroyed || was == activeInHierarchy)
				return;
			if (value)
				Runtime.Activate(this);
			else
				Runtime.Deactivate(this);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		// Awake runs at once (when the object is active), then OnEnable.
		public Component AddComponent(Type componentType)
		{
			var c = (Component)Activator.CreateInstance(componentType, true);
			c.gameObject = this;
			components.Add(c);
			if (c is MonoBehaviour mb && componentType.Assembly.GetName().Name == "Assembly-CSharp")
				FillSceneFields(mb);
			if (c is MonoBehaviour script && inScene && activeInHierarchy)
				Runtime.Awaken(script);
			return c;
		}

		// Public fields of engine types that a scene would have set in the editor get blank
		// placeholders (a child object named after the field), as the scene would hold them.
		void FillSceneFields(MonoBehaviour mb)
		{
			foreach (var f in mb.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				var ft = f.FieldType;
				if (ft.Assembly != typeof(GameObject).Assembly || ft.IsAbstract || f.GetValue(mb) != null)
					continue;
				if (ft == typeof(GameObject))
					f.SetValue(mb, Placeholder(f.Name, _transform));
				else if (typeof(Component).IsAssignableFrom(ft) && ft != typeof(Transform))
				{
					var c = Placeholder(f.Name, _transform).AddComponent(ft);
					if (c is AudioSource source)
						source.clip = (AudioClip)Resources.Blank(typeof(AudioClip), f.Name);
					f.SetValue(mb, c);
				}
				else if (typeof(Object).IsAssignableFrom(ft) && !typeof(Component).IsAssignableFrom(ft))
					f.SetValue(mb, Resources.Blank(ft, f.Name));
			}
		}

		internal static GameObject Placeholder(string name, Transform parent)
		{
			bool inScene = parent == null || parent.gameObject.inScene;
			var go = new GameObject(name, inScene);
			go.placeholder = true;
			if (inScene)
				Runtime.Register(go);
			if (parent != null)
				go.transform.SetParent(parent, false);
			return go;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (var c in components)
				if (type.IsInstanceOfType(c))
					return c;
			if (placeholder && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !Runtime.OfOtherScene(type))
				return AddComponent(type);
			return null;
		}

		public T GetComponentInChildren<T>()
		{
			var found = GetComponentsInChildren<T>(false);
			if (found.Length == 0 && placeholder)
				return GetComponent<T>();
			return found.Length > 0 ? found[0] : default(T);
		}

		// A placeholder that holds none gets one, as GetComponentInChildren does.
		public T[] GetComponentsInChildren<T>()
		{
			var found = GetComponentsInChildren<T>(false);
			if (found.Length == 0 && placeholder && GetComponent(typeof(T)) is T added)
				return new[] { added };
			return found;
		}

		internal T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}

		static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !go.activeInHierarchy)
				return;
			foreach (var c in go.components)
				if (c is T t)
					list.Add(t);
			foreach (var child in go.transform.children)
				Collect(child.gameObject, includeInactive, list);
		}

		// To every script on the object with a method of that name, non-public too.
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (var c in components.ToArray())
			{
				if (c is MonoBehaviour mb && Runtime.FindMethod(mb.GetType(), methodName) != null)
				{
					received = true;
					Runtime.Send(mb, methodName, value);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
		}

		// The form a device plugin uses to answer the game (UnitySendMessage).
		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		// By name, or by a path whose end matches ("RecordBar/Record"); "/A/B" starts at a root.
		// Active objects only. A path no object holds is made as a placeholder (under the prefab
		// instance whose script asks in its Awake: the instance's own part).
		public static GameObject Find(string name)
		{
			var found = Lookup(name, true);
			if (found != null || Lookup(name, false) != null)
				return found;
			var parts = name.TrimStart('/').Split('/');
			Transform parent = null;
			int start = 0;
			for (int k = parts.Length - 1; k > 0 && parent == null; k--)
			{
				var prefix = Lookup(string.Join("/", parts, 0, k), true);
				if (prefix != null)
				{
					parent = prefix.transform;
					start = k;
				}
			}
			if (parent == null && Runtime.awaking != null && Runtime.awaking.gameObject.instance)
				parent = Runtime.awaking.transform;
			GameObject go = null;
			for (int i = start; i < parts.Length; i++)
			{
				go = Placeholder(parts[i], parent);
				parent = go.transform;
			}
			return go;
		}

		static GameObject Lookup(string path, bool activeOnly)
		{
			bool rooted = path.StartsWith("/");
			var parts = path.TrimStart('/').Split('/');
			foreach (var go in Runtime.Objects)
			{
				if (activeOnly && !go.activeInHierarchy)
					continue;
				var t = go.transform;
				int j = parts.Length - 1;
				for (; j >= 0 && t != null && t.name == parts[j]; j--)
					t = t.parent;
				if (j < 0 && (!rooted || t == null))
					return go;
			}
			return null;
		}
	}
}
