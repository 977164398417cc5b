using UnityEngine;

namespace SSUnityGameLib
{
    /// <summary>
    /// Base of the library's components that live once per app. Instance returns the component
    /// already on an object (one added with AddComponent counts), else makes an object holding it
    /// that lives across scene loads.
    /// </summary>
    public class SSUnitySingleton<T> : MonoBehaviour where T : SSUnitySingleton<T>
    {
        private static T mInstance;

        public static T Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = FindObjectOfType(typeof(T)) as T;
                    if (mInstance == null)
                    {
                        mInstance = new GameObject(typeof(T).Name).AddComponent<T>();
                        DontDestroyOnLoad(mInstance.gameObject);
                    }
                }
                return mInstance;
            }
        }
    }
}
