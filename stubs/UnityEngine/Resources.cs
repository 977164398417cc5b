// Stands in for the Unity engine's assets and Resources. The game's art, sounds and prefabs are not
// here: Resources.Load gives a blank placeholder as typed (a prefab GameObject outside the scene,
// or an empty Sprite, Texture2D, Font, AudioClip), the same one for the same path; TextAsset: null.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
	}

	public class Sprite : Object
	{
	}

	public class Font : Object
	{
	}

	public class AudioClip : Object
	{
		public float length { get; internal set; }
	}

	public class TextAsset : Object
	{
		public byte[] bytes { get; }
	}

	public class Material : Object
	{
		public Color color { get; set; } = Color.white;
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			var key = systemTypeInstance.FullName + ":" + path;
			Object asset;
			if (loaded.TryGetValue(key, out asset))
				return asset;
			var name = path.Substring(path.LastIndexOf('/') + 1);
			if (systemTypeInstance == typeof(Object) || systemTypeInstance == typeof(GameObject))
			{
				var prefab = new GameObject(name, false);
				prefab.placeholder = true;
				Runtime.PrefabLoading?.Invoke(path, prefab);
				asset = prefab;
			}
			else
				asset = Blank(systemTypeInstance, name);
			loaded[key] = asset;
			return asset;
		}

		internal static Object Blank(Type type, string name)
		{
			if (type == typeof(TextAsset) || type.IsAbstract || typeof(Component).IsAssignableFrom(type) || !typeof(Object).IsAssignableFrom(type))
				return null;
			var blank = (Object)Activator.CreateInstance(type, true);
			blank.name = name;
			return blank;
		}

		internal static void Reset()
		{
			loaded.Clear();
		}
	}
}
