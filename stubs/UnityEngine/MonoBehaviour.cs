// Stands in for the Unity engine's Component, Behaviour and MonoBehaviour (the scripts' base):
// coroutines (yield null, WaitForSeconds in scaled time, a WWW) and Invoke by method name.
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public override string name
		{
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return gameObject.GetComponentsInChildren<T>(includeInactive);
		}
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value)
					return;
				_enabled = value;
				if (this is MonoBehaviour mb && mb.awoken && !destroyed && gameObject.inScene && gameObject.activeInHierarchy)
					Runtime.Send(mb, value ? "OnEnable" : "OnDisable");
			}
		}

		public bool isActiveAndEnabled
		{
			get { return _enabled && gameObject.activeInHierarchy; }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;

		// Runs to its first yield at once; then one step a frame once what it yielded is done.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Begin(routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = Runtime.FindMethod(GetType(), methodName);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started: no such method on " + GetType().Name);
				return null;
			}
			return Begin(m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null) as IEnumerator, methodName);
		}

		Coroutine Begin(IEnumerator routine, string methodName)
		{
			if (routine == null)
				return null;
			var co = new Coroutine(this, routine, methodName);
			Runtime.coroutines.Add(co);
			co.Step();
			return co;
		}

		public void StopCoroutine(string methodName)
		{
			foreach (var co in Runtime.coroutines)
				if (co.owner == (object)this && co.methodName == methodName)
					co.done = true;
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null)
				routine.done = true;
		}

		public void StopAllCoroutines()
		{
			foreach (var co in Runtime.coroutines)
				if (co.owner == (object)this)
					co.done = true;
		}

		// Calls the method by name after the delay in scaled time.
		public void Invoke(string methodName, float time)
		{
			Runtime.invokes.Add(new Runtime.Invocation { owner = this, method = methodName, at = Time.time + time });
		}

		public void CancelInvoke(string methodName)
		{
			Runtime.invokes.RemoveAll(i => i.owner == (object)this && i.method == methodName);
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly string methodName;
		readonly IEnumerator routine;
		internal bool done;
		object waitFor;
		float resumeAt;
		int stepFrame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			this.routine = routine;
			this.methodName = methodName;
		}

		internal bool Ready()
		{
			if (owner.destroyed || !owner.gameObject.activeInHierarchy)
			{
				done = true;
				return false;
			}
			if (stepFrame >= Runtime.FrameCount)
				return false;
			if (waitFor is WaitForSeconds)
				return Time.time >= resumeAt;
			if (waitFor is WWW www)
				return www.isDone;
			// Anything else that is yielded, a Coroutine included, lets the routine go on in the
			// next frame; Unity instead holds a routine that yields a Coroutine until that
			// Coroutine has finished.
			return true;
		}

		internal void Step()
		{
			stepFrame = Runtime.FrameCount;
			try
			{
				if (!routine.MoveNext())
				{
					done = true;
					return;
				}
			}
			catch (Exception e)
			{
				done = true;
				Debug.LogException(e);
				return;
			}
			waitFor = routine.Current;
			if (waitFor is WaitForSeconds w)
				resumeAt = Time.time + w.seconds;
		}
	}
}
