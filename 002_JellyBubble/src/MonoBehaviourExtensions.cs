/*
 * Helpers for any MonoBehaviour: spawn an effect copy that removes itself, bind button click,
 * press and release callbacks by method name, and send a message down a transform hierarchy. The
 * handler setters share one path. They look up the named method by reflection and decide from its
 * parameter list whether it should receive the button object. Then they build an event delegate
 * and add it to the button's event list. The string-named overloads first find a child transform,
 * return quietly when there is none, and then hand off to the Transform overloads.
 */
using UnityEngine;
using System.Reflection;

public static class MonoBehaviourExtensions {
    private const bool FieldTrue = true;
    private const bool FieldFalse = false;

    /// <summary>
    /// Returns null when no prefab is given. Otherwise the copy is destroyed after 5 seconds, so a
    /// caller holding the returned object must expect it to disappear. Scale is written only when
    /// it differs from 1; otherwise the prefab's own scale stays.
    /// </summary>
    public static GameObject InstantiateEffect(this MonoBehaviour mb, GameObject goEffect, Vector3 position, Quaternion rotation, float effectScale = 1f)
    {
        if (goEffect != null) {
            GameObject go = Object.Instantiate(goEffect, position, rotation) as GameObject;
            if(effectScale != 1f){
                go.transform.localScale = new Vector3(effectScale, effectScale, effectScale);
            }
            Object.DestroyObject(go, 5f);
            return go;
        }
        return null;
    }

	public static void SetBtnHandlerForSelf(this MonoBehaviour mb, string cbName)
	{
		// Binds cbName on mb as a plain click callback with no arguments; when the object has no
		// UIButton, nothing is added.
		UIButton btn = mb.GetComponent<UIButton>();
		if(btn != null) {
			EventDelegate ed = new EventDelegate();
			ed.Set(mb, cbName);
			
			EventDelegate.Add(btn.onClick, ed);
		}
	}
	
	public static void SetBtnHandlerForGameObject(this MonoBehaviour mb, string gameObjectName, string cbName)
	{
		// GameObject.Find searches the whole scene by name, not only mb's children, but the
		// callback still runs on mb.
		GameObject go = GameObject.Find(gameObjectName);
		if(go == null) {
			return;
		}
		
		UIButton btn = go.GetComponent<UIButton>();
		if(btn != null) {
			EventDelegate ed = new EventDelegate();
			ed.Set(mb, cbName);
			
			EventDelegate.Add(btn.onClick, ed);
		}
	}
	
	public static void SetBtnHandler(this MonoBehaviour monoBehaviour, Transform trBtn, string cbName)
	{
		UIButton btnHandler = trBtn.GetComponent<UIButton>();
		if(btnHandler != null) {
            // isSelector becomes true only when cbName names a non-public instance method that
            // takes exactly one GameObject. This lookup does not find public methods, so those are
            // bound with no arguments.
            bool isSelector = false;
            {
                string funcName = cbName.Trim().ToLower();
                System.Type type = monoBehaviour.GetType();
                MethodInfo methodInfo = type.GetMethod(cbName, BindingFlags.NonPublic | BindingFlags.Instance);
                if (methodInfo != null)
                {
                    string checkName = methodInfo.Name.Trim().ToLower();
                    if (checkName == funcName)
                    {
                        ParameterInfo[] parameterInfos = methodInfo.GetParameters();
                        if (parameterInfos.Length == 1)
                        {
                            if (parameterInfos[0].ParameterType.Equals(typeof(GameObject)))
                            {
                                isSelector = true;
                            }
                        }
                    }
                }
            }

			// For a selector, the first parameter slot is filled with the button's own object, so
			// one callback can serve several buttons and tell them apart.
			EventDelegate ed = new EventDelegate(monoBehaviour, cbName);
            if (isSelector)
            {
                EventDelegate.Parameter param = new EventDelegate.Parameter();
                param.obj = trBtn.gameObject;
                param.expectedType = typeof(GameObject);
                ed.parameters[0] = param;
            }

			EventDelegate.Add(btnHandler.onClick, ed);
		}
	}
	
	public static void SetBtnHandler(this MonoBehaviour monoBehaviour, string btnName, string cbName)
	{
		// transform.Find resolves a child path under this object; if the child is missing, no
		// handler is added.
		Transform trBtn = monoBehaviour.transform.Find(btnName);
		if(trBtn == null) {
			return;
		}
		
		SetBtnHandler(monoBehaviour, trBtn, cbName);
	}
	
	
	public static void SetBtnPressHandlerForSelf(this MonoBehaviour mb, string cbName)
	{
		// AddMissingComponent adds the trigger when it is absent, so press handling works even on
		// objects without a button.
		UIEventTrigger btnHandler = NGUITools.AddMissingComponent<UIEventTrigger>(mb.gameObject);
		if(btnHandler != null) {
            // Here the callback must take (GameObject, Object) to receive arguments. Again, only
            // non-public instance methods qualify.
            bool isSelector = false;
            {
                string funcName = cbName.Trim().ToLower();
                System.Type type = mb.GetType();
                MethodInfo methodInfo = type.GetMethod(cbName, BindingFlags.NonPublic | BindingFlags.Instance);
                if (methodInfo != null)
                {
                    string checkName = methodInfo.Name.Trim().ToLower();
                    if (checkName == funcName)
                    {
                        ParameterInfo[] parameterInfos = methodInfo.GetParameters();
                        if (parameterInfos.Length == 2)
                        {
                            if (parameterInfos[0].ParameterType.Equals(typeof(GameObject)) &&
                                parameterInfos[1].ParameterType.Equals(typeof(Object)))
                            {
                                isSelector = true;
                            }
                        }
                    }
                }
            }

			// Two delegates are built. The press one passes mb's object as the second argument and
			// the release one passes null, so a selector callback can tell press from release by
			// testing that argument.
			EventDelegate ed = new EventDelegate(mb, cbName);
            if (isSelector)
            {
                EventDelegate.Parameter param0 = new EventDelegate.Parameter();
                param0.obj = mb.gameObject;
                param0.expectedType = typeof(GameObject);
                ed.parameters[0] = param0;
                
				EventDelegate.Parameter param1 = new EventDelegate.Parameter();
                param1.obj = mb.gameObject;
                param1.expectedType = typeof(Object);
                ed.parameters[1] = param1;                
            }

			EventDelegate.Add(btnHandler.onPress, ed);
			
            EventDelegate ed2 = new EventDelegate(mb, cbName);
            if (isSelector)
            {
                EventDelegate.Parameter param0 = new EventDelegate.Parameter();
                param0.obj = mb.gameObject;
                param0.expectedType = typeof(GameObject);
                ed2.parameters[0] = param0;
                
				EventDelegate.Parameter param1 = new EventDelegate.Parameter();
                param1.obj = null;
                param1.expectedType = typeof(Object);
                ed2.parameters[1] = param1;
            }
			EventDelegate.Add(btnHandler.onRelease, ed2);
		}
	}
	
	public static void SetBtnPressHandler(this MonoBehaviour monoBehaviour, Transform trBtn, string cbName)
	{
		UIEventTrigger btnHandler = NGUITools.AddMissingComponent<UIEventTrigger>(trBtn.gameObject);
		if(btnHandler != null) {
            bool isSelector = false;
            {
                string funcName = cbName.Trim().ToLower();
                System.Type type = monoBehaviour.GetType();
                MethodInfo methodInfo = type.GetMethod(cbName, BindingFlags.NonPublic | BindingFlags.Instance);
                if (methodInfo != null)
                {
                    string checkName = methodInfo.Name.Trim().ToLower();
                    if (checkName == funcName)
                    {
                        ParameterInfo[] parameterInfos = methodInfo.GetParameters();
                        if (parameterInfos.Length == 2)
                        {
                            if (parameterInfos[0].ParameterType.Equals(typeof(GameObject)) &&
                                parameterInfos[1].ParameterType.Equals(typeof(Object)))
                            {
                                isSelector = true;
                            }
                        }
                    }
                }
            }

			// This works like the self version, except that the first argument is the button's
			// object and the press marker is monoBehaviour's object. Release still passes null.
			EventDelegate ed = new EventDelegate(monoBehaviour, cbName);
            if (isSelector)
            {
                EventDelegate.Parameter param0 = new EventDelegate.Parameter();
                param0.obj = trBtn.gameObject;
                param0.expectedType = typeof(GameObject);
                ed.parameters[0] = param0;
                
				EventDelegate.Parameter param1 = new EventDelegate.Parameter();
                param1.obj = monoBehaviour.gameObject;
                param1.expectedType = typeof(Object);
                ed.parameters[1] = param1;                
            }
			EventDelegate.Add(btnHandler.onPress, ed);
			
			EventDelegate ed2 = new EventDelegate(monoBehaviour, cbName);
            if (isSelector)
            {
                EventDelegate.Parameter param0 = new EventDelegate.Parameter();
                param0.obj = trBtn.gameObject;
                param0.expectedType = typeof(GameObject);
                ed2.parameters[0] = param0;
                
				EventDelegate.Parameter param1 = new EventDelegate.Parameter();
                param1.obj = null;
                param1.expectedType = typeof(Object);
                ed2.parameters[1] = param1;
            }
			EventDelegate.Add(btnHandler.onRelease, ed2);
		}
	}
	
	public static void SetBtnPressHandler(this MonoBehaviour monoBehaviour, string btnName, string cbName)
	{
		Transform trBtn = monoBehaviour.transform.Find(btnName);
		if(trBtn == null) {
			return;
		}
		
		SetBtnPressHandler(monoBehaviour, trBtn, cbName);
	}

    /// <summary>
    /// Breadth-first walk over a queue: each child is queued and messaged when reached, so every
    /// descendant gets msg level by level, but target itself is never sent it.
    /// </summary>
    public static void SendMessageRecursive(string msg, Transform target, Object param, SendMessageOptions options)
    {
        System.Collections.Generic.Queue<Transform> queue = new System.Collections.Generic.Queue<Transform>();
        queue.Enqueue(target);
        while (queue.Count > 0)
        {
            Transform t = queue.Dequeue();
            foreach (Transform child in t)
            {
                queue.Enqueue(child);
                child.gameObject.SendMessage(msg, param, options);
            }
        }
    }
}
