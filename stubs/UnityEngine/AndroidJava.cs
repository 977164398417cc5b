// Stands in for the Unity engine's bridge to the device's Java side. A call on a Java class goes to
// the device stand-in registered for that class name in AndroidJavaObject.Devices (a stand-in
// internal: class name -> handler(method, args)); a device answers the game back as a plugin does,
// with GameObject.Find(name).SendMessage(method, arg). A class nobody registered does nothing and
// answers default values; an object asked for (CallStatic<AndroidJavaObject>) that the device does
// not give is an object of the same class.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public static readonly Dictionary<string, Func<string, object[], object>> Devices = new Dictionary<string, Func<string, object[], object>>();

		readonly string className;

		internal AndroidJavaObject(string className)
		{
			this.className = className;
		}

		object Send(string methodName, object[] args)
		{
			Func<string, object[], object> device;
			return Devices.TryGetValue(className, out device) ? device(methodName, args) : null;
		}

		public void Call(string methodName, params object[] args)
		{
			Send(methodName, args);
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Send(methodName, args);
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			var answer = Send(methodName, args);
			if (answer is T t)
				return t;
			if (answer == null && typeof(T) == typeof(AndroidJavaObject))
				return (T)(object)new AndroidJavaObject(className);
			return default(T);
		}

		public void Dispose()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}

	public static class AndroidJNIHelper
	{
		public static object[] CreateJNIArgArray(object[] args)
		{
			return args;
		}
	}
}
