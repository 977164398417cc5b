// Stands in for the Unity engine's UnityEngine.Object: names, destruction (a destroyed object
// compares equal to null, as in the engine), Instantiate (cloning a hierarchy with its components),
// DontDestroyOnLoad and FindObjectOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum HideFlags
	{
		None = 0,
		HideInHierarchy = 1,
		DontSave = 52,
	}

	public class Object
	{
		internal bool destroyed;
		string _name = "";

		public virtual string name
		{
			get { return _name; }
			set { _name = value; }
		}

		public HideFlags hideFlags { get; set; }

		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b))
				return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public override bool Equals(object other)
		{
			return other is Object o ? this == o : other == null && IsNull(this);
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		// Destroyed at the end of the frame, or after the delay in scaled time.
		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (!IsNull(obj))
				Runtime.ScheduleDestroy(obj, t);
		}

		public static void DestroyObject(Object obj, float t)
		{
			Destroy(obj, t);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			// The stub marks any object, whether a child or a root; Unity applies
			// DontDestroyOnLoad only to root objects (or components on them) and logs a warning
			// for the others.
			if (!ReferenceEquals(go, null))
				go.keepOnLoad = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (var go in Runtime.Objects)
				if (go.activeInHierarchy)
					foreach (var c in go.components)
						if (type.IsInstanceOfType(c))
							return c;
			return null;
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Clone(original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Clone(original, position, rotation);
		}

		static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (IsNull(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			var srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (ReferenceEquals(srcGo, null))
			{
				var copy = (Object)original.MemberwiseClone();
				copy.name = original.name + "(Clone)";
				return copy;
			}

			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var root = CopyTree(srcGo, map);
			root.name = srcGo.name + "(Clone)";
			root.instance = !srcGo.inScene;
			root.transform.localPosition = position ?? srcGo.transform.position;
			root.transform.localRotation = rotation ?? srcGo.transform.rotation;
			foreach (var pair in map)
				if (pair.Key is Component src && !(src is Transform))
					CopyFields(src, (Component)pair.Value, map);
			Register(root);
			if (root.activeSelf)
				Runtime.Activate(root);
			return map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, false);
			go.activeSelf = src.activeSelf;
			go.placeholder = src.placeholder;
			go.artSize = src.artSize;
			go.hideFlags = src.hideFlags;
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			foreach (var c in src.components)
			{
				if (c is Transform)
					continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.gameObject = go;
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (var child in src.transform.children)
				CopyTree(child.gameObject, map).transform.SetParent(go.transform, false);
			return go;
		}

		static void Register(GameObject go)
		{
			go.inScene = true;
			Runtime.Register(go);
			foreach (var child in go.transform.children)
				Register(child.gameObject);
		}

		// What the engine keeps of a component when it copies one: for scripts their public fields
		// (values, strings, object references, arrays and lists of those), for the engine's own
		// components their settings; references into the copied hierarchy point at the copies.
		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			var engine = typeof(Object).Assembly;
			for (var t = src.GetType(); t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)))
						continue;
					bool engineField = t.Assembly == engine;
					// Non-public script fields are always skipped in this stub, unlike Unity,
					// which also copies private fields marked with SerializeField.
					if (!engineField && !f.IsPublic)
						continue;
					var ft = f.FieldType;
					// A script field that holds any other reference type (not an engine object,
					// string, array or List) keeps whatever the new component's constructor gave
					// it; Unity deep-copies fields of Serializable classes into the copy.
					if (ft.IsValueType || ft == typeof(string) || typeof(Object).IsAssignableFrom(ft))
						f.SetValue(dst, Remap(f.GetValue(src), map));
					else if (!engineField && ft.IsArray && f.GetValue(src) is Array arr)
					{
						var copy = (Array)arr.Clone();
						for (int i = 0; i < copy.Length; i++)
							copy.SetValue(Remap(copy.GetValue(i), map), i);
						f.SetValue(dst, copy);
					}
					else if (!engineField && ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && f.GetValue(src) is IList list)
					{
						var copy = (IList)Activator.CreateInstance(ft);
						foreach (var item in list)
							copy.Add(Remap(item, map));
						f.SetValue(dst, copy);
					}
				}
			}
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object copy;
			return value is Object o && map.TryGetValue(o, out copy) ? copy : value;
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			var so = (T)Activator.CreateInstance(typeof(T), true);
			so.name = typeof(T).Name;
			Runtime.scriptables.Add(so);
			Runtime.Send(so, "Awake");
			Runtime.Send(so, "OnEnable");
			return so;
		}
	}
}
