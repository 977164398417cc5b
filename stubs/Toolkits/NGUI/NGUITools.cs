// Stands in for NGUI's NGUITools (children, components, activation) and NGUIText (markup).
using System.Text;
using UnityEngine;

public static class NGUITools
{
	// A copy of the prefab under the parent, placed at the parent's origin.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		var go = prefab != null ? Object.Instantiate(prefab) : new GameObject();
		if (parent != null)
		{
			go.transform.parent = parent.transform;
			go.transform.localPosition = new Vector3();
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = new Vector3(1f, 1f, 1f);
		}
		return go;
	}

	public static T AddMissingComponent<T>(GameObject go) where T : Component
	{
		var c = go.GetComponent<T>();
		return c != null ? c : go.AddComponent<T>();
	}

	public static void SetActive(GameObject go, bool state)
	{
		if (go != null)
			go.SetActive(state);
	}
}

public static class NGUIText
{
	// Drops the label markup: colours [rrggbb] / [rrggbbaa], [-], and [b] [i] [u] [s] [sub] [sup]
	// [url=...] with their closing tags.
	public static string StripSymbols(string text)
	{
		if (text == null)
			return null;
		var sb = new StringBuilder(text.Length);
		for (int i = 0; i < text.Length; i++)
		{
			if (text[i] == '[')
			{
				int end = text.IndexOf(']', i + 1);
				if (end > i && IsSymbol(text.Substring(i + 1, end - i - 1)))
				{
					i = end;
					continue;
				}
			}
			sb.Append(text[i]);
		}
		return sb.ToString();
	}

	static bool IsSymbol(string s)
	{
		if (s == "-" || s.StartsWith("url=") || s == "/url")
			return true;
		switch (s.TrimStart('/'))
		{
			case "b": case "i": case "u": case "s": case "sub": case "sup":
				return true;
		}
		if (s.Length != 6 && s.Length != 8)
			return false;
		foreach (char c in s)
			if (!System.Uri.IsHexDigit(c))
				return false;
		return true;
	}
}
