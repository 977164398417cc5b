// Not toolkit API: a stand-in internal through which the player (and tests) do what a person's
// finger would do to the NGUI widgets and the EasyTouch screen, since nothing here is drawn or
// hit-tested.
//   Click(path)            an NGUI click on the active object whose path ends with path: its
//                          UIEventTrigger's onPress then onRelease, then its UIButton's onClick
//                          when the button is enabled. False when no active object has that path.
//   Type(path, text)       into the active UIInput at path (when enabled): selected, value set
//                          (cut at characterLimit), then submitted (onSubmit). False when none.
//   Touch(x, y)            a tap at screen fractions (0, 0 bottom left): EasyTouch On_TouchDown,
//                          On_TouchUp.
//   Swipe(x1, y1, x2, y2)  a finger drawn from one point to the other in a few moves:
//                          On_TouchDown, On_SwipeStart, On_Swipe per move, On_SwipeEnd, On_TouchUp.
//   Describe(go)           what a person sees on the object: a label's text, a sprite's name and
//                          how much of it is filled when not all (HP bars).
// Components are looked up without adding any (GetComponent would add one to a placeholder).
using System.Text;
using UnityEngine;

public static class ToolkitInput
{
	const int SwipeMoves = 5;

	public static bool Click(string path)
	{
		var go = FindActive(path);
		if (go == null)
			return false;
		var trigger = Own<UIEventTrigger>(go);
		if (trigger != null && trigger.enabled)
		{
			EventDelegate.Execute(trigger.onPress);
			EventDelegate.Execute(trigger.onRelease);
		}
		var button = Own<UIButton>(go);
		if (button != null && button.isEnabled)
			EventDelegate.Execute(button.onClick);
		return true;
	}

	public static bool Type(string path, string text)
	{
		var go = FindActive(path);
		var input = go != null ? Own<UIInput>(go) : null;
		if (input == null || !input.enabled)
			return false;
		input.isSelected = true;
		input.value = text;
		input.Submit();
		return true;
	}

	public static void Touch(float x, float y)
	{
		var g = new Gesture { position = Pixels(x, y) };
		g.startPosition = g.position;
		EasyTouch.RaiseTouchDown(g);
		EasyTouch.RaiseTouchUp(g);
	}

	public static void Swipe(float x1, float y1, float x2, float y2)
	{
		var start = Pixels(x1, y1);
		var end = Pixels(x2, y2);
		var g = new Gesture { position = start, startPosition = start };
		EasyTouch.RaiseTouchDown(g);
		EasyTouch.RaiseSwipeStart(g);
		for (int i = 1; i <= SwipeMoves; i++)
		{
			float f = (float)i / SwipeMoves;
			var next = new Vector2(start.x + (end.x - start.x) * f, start.y + (end.y - start.y) * f);
			g = new Gesture { startPosition = start, position = next, deltaPosition = new Vector2(next.x - g.position.x, next.y - g.position.y) };
			EasyTouch.RaiseSwipe(g);
		}
		EasyTouch.RaiseSwipeEnd(g);
		EasyTouch.RaiseTouchUp(g);
	}

	public static string Describe(GameObject go)
	{
		var sb = new StringBuilder();
		var label = Own<UILabel>(go);
		if (label != null && label.enabled)
			sb.Append(" label=\"" + label.text.Replace("\n", "\\n") + "\"");
		var sprite = Own<UISprite>(go);
		if (sprite != null && sprite.enabled && !string.IsNullOrEmpty(sprite.spriteName))
			sb.Append(" sprite=" + sprite.spriteName);
		if (sprite != null && sprite.enabled && sprite.fillAmount < 1f)
			sb.Append(" fill=" + Mathf.Max(sprite.fillAmount, 0f).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
		return sb.ToString();
	}

	static GameObject FindActive(string path)
	{
		var end = "/" + path.Trim().TrimStart('/');
		foreach (var go in Runtime.Objects)
			if (go.activeInHierarchy && ("/" + PathOf(go)).EndsWith(end))
				return go;
		return null;
	}

	static T Own<T>(GameObject go) where T : Component
	{
		foreach (var c in go.transform.GetComponentsInChildren<T>(true))
			if (c.gameObject == go)
				return c;
		return null;
	}

	static string PathOf(GameObject go)
	{
		var path = go.name;
		for (var t = go.transform.parent; t != null; t = t.parent)
			path = t.name + "/" + path;
		return path;
	}

	static Vector2 Pixels(float x, float y)
	{
		return new Vector2(x * Screen.width, y * Screen.height);
	}
}
