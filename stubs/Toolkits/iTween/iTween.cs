// Stands in for iTween: MoveTo, ScaleTo and ValueTo tween over scaled game time, a step each
// engine frame (the tween is a component on the object it moves, so it runs while that object is
// active), eased as asked, then call back by method name. The keys of the Hash are read
// case-insensitively:
//   position (MoveTo), scale (ScaleTo), from/to (ValueTo, floats), islocal (MoveTo: localPosition
//   instead of position), time (seconds, default 1) or speed (units a second), delay, easetype
//   (default linear), looptype (none), onupdate / onupdatetarget / onupdateparams (ValueTo hands
//   the current value instead), oncomplete / oncompletetarget / oncompleteparams.
// A callback goes to every script on the target (default: the tweened object) with a method of
// that name, as the engine's SendMessage: a method that takes nothing is called without the value.
// A new MoveTo or ScaleTo stops the one of the same kind already running on the object; value
// tweens move nothing, so they run side by side. Stop ends tweens without their oncomplete.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeInCubic,
		easeOutCubic,
		easeInOutCubic,
		linear,
	}

	public enum LoopType
	{
		none,
	}

	string kind;
	Dictionary<string, object> args;
	float elapsed;
	float duration;
	bool begun;
	bool stopped;
	Vector3 fromVec, toVec;
	float fromValue, toValue;

	public static Hashtable Hash(params object[] args)
	{
		var table = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2)
			table[args[i]] = args[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, "MoveTo", args);
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Launch(target, "ScaleTo", args);
	}

	public static void ValueTo(GameObject target, Hashtable args)
	{
		Launch(target, "ValueTo", args);
	}

	public static void Stop(GameObject target)
	{
		Stop(target, null);
	}

	// type: "MoveTo", "ScaleTo" or "ValueTo"; null stops them all.
	public static void Stop(GameObject target, string type)
	{
		if (target == null)
			return;
		foreach (var tween in target.transform.GetComponentsInChildren<iTween>(true))
			if (tween.gameObject == target && (type == null || string.Equals(tween.kind, type, StringComparison.OrdinalIgnoreCase)))
				tween.End();
	}

	static void Launch(GameObject target, string kind, Hashtable table)
	{
		if (target == null)
			return;
		if (kind != "ValueTo")
			Stop(target, kind);
		var args = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		foreach (DictionaryEntry e in table)
			args[e.Key.ToString()] = e.Value;
		var tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.args = args;
	}

	void End()
	{
		stopped = true;
		Destroy(this);
	}

	void Update()
	{
		if (stopped || args == null)
			return;
		elapsed += Time.deltaTime;
		float delay = Number("delay", 0f);
		if (elapsed < delay)
			return;
		if (!begun)
			Begin();
		float t = duration > 0f ? Mathf.Clamp01((elapsed - delay) / duration) : 1f;
		float eased = Ease(t);

		object updateValue = Get("onupdateparams");
		if (kind == "ValueTo")
			updateValue = fromValue + (toValue - fromValue) * eased;
		else
		{
			var v = fromVec + (toVec - fromVec) * eased;
			if (kind == "ScaleTo")
				transform.localScale = v;
			else if (Flag("islocal"))
				transform.localPosition = v;
			else
				transform.position = v;
		}
		Call("onupdate", "onupdatetarget", updateValue);

		if (t >= 1f && !stopped)
		{
			End();
			Call("oncomplete", "oncompletetarget", Get("oncompleteparams"));
		}
	}

	void Begin()
	{
		begun = true;
		if (kind == "ValueTo")
		{
			fromValue = Number("from", 0f);
			toValue = Number("to", 0f);
		}
		else if (kind == "ScaleTo")
		{
			fromVec = transform.localScale;
			toVec = Vec("scale", fromVec);
		}
		else
		{
			fromVec = Flag("islocal") ? transform.localPosition : transform.position;
			toVec = Vec("position", fromVec);
		}
		duration = Number("time", 1f);
		if (!args.ContainsKey("time") && args.ContainsKey("speed"))
		{
			var d = toVec - fromVec;
			float distance = kind == "ValueTo" ? Mathf.Abs(toValue - fromValue) : Mathf.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
			float speed = Number("speed", 1f);
			duration = speed > 0f ? distance / speed : 0f;
		}
	}

	float Ease(float t)
	{
		var ease = Get("easetype") is EaseType e ? e : EaseType.linear;
		switch (ease)
		{
			case EaseType.easeInCubic:
				return t * t * t;
			case EaseType.easeOutCubic:
				return 1f - (1f - t) * (1f - t) * (1f - t);
			case EaseType.easeInOutCubic:
				return t < 0.5f ? 4f * t * t * t : 1f - 4f * (1f - t) * (1f - t) * (1f - t);
			default:
				return t;
		}
	}

	void Call(string methodKey, string targetKey, object value)
	{
		var method = Get(methodKey) as string;
		if (string.IsNullOrEmpty(method))
			return;
		var target = Get(targetKey) as GameObject;
		if (target == null)
			target = gameObject;
		if (target != null)
			target.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
	}

	object Get(string key)
	{
		object value;
		return args.TryGetValue(key, out value) ? value : null;
	}

	float Number(string key, float otherwise)
	{
		var value = Get(key);
		return value != null ? Convert.ToSingle(value) : otherwise;
	}

	bool Flag(string key)
	{
		return Get(key) is bool b && b;
	}

	Vector3 Vec(string key, Vector3 otherwise)
	{
		var value = Get(key);
		if (value is Vector3 v3)
			return v3;
		if (value is Vector2 v2)
			return v2;
		if (value is Transform t)
			return kind == "ScaleTo" ? t.localScale : Flag("islocal") ? t.localPosition : t.position;
		return otherwise;
	}
}
