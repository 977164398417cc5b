// Stands in for NGUI's EventDelegate: a script's method named by string, called by reflection
// (private ones too) with the Parameters set on it. The buttons, triggers and inputs hold lists of
// these and run them with Execute (a stand-in internal).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class EventDelegate
{
	public class Parameter
	{
		public UnityEngine.Object obj;
		public Type expectedType = typeof(void);
	}

	MonoBehaviour target;
	MethodInfo method;

	// One per parameter of the method, to be filled in by the caller.
	public Parameter[] parameters;

	public EventDelegate()
	{
	}

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		Set(target, methodName);
	}

	public void Set(MonoBehaviour target, string methodName)
	{
		this.target = target;
		method = null;
		for (var t = target.GetType(); t != null && method == null; t = t.BaseType)
			foreach (var m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (m.Name == methodName && !m.ContainsGenericParameters)
				{
					method = m;
					break;
				}
		if (method == null)
		{
			Debug.LogError("EventDelegate: " + target.GetType().Name + " has no method " + methodName);
			parameters = new Parameter[0];
			return;
		}
		parameters = new Parameter[method.GetParameters().Length];
		for (int i = 0; i < parameters.Length; i++)
			parameters[i] = new Parameter();
	}

	// Every call adds the delegate, so one added twice runs twice.
	public static void Add(List<EventDelegate> list, EventDelegate del)
	{
		if (list != null && del != null)
			list.Add(del);
	}

	// Calls the method on its target (skipped once the target is destroyed). What the handler
	// throws is logged and does not stop the others.
	internal void Execute()
	{
		if (method == null || target == null)
			return;
		var args = new object[parameters.Length];
		for (int i = 0; i < args.Length; i++)
			args[i] = parameters[i] != null && parameters[i].obj != null ? (object)parameters[i].obj : null;
		try
		{
			method.Invoke(target, args);
		}
		catch (TargetInvocationException e)
		{
			Debug.LogException(e.InnerException);
		}
	}

	internal static void Execute(List<EventDelegate> list)
	{
		if (list == null)
			return;
		foreach (var del in list.ToArray())
			if (del != null)
				del.Execute();
	}
}
