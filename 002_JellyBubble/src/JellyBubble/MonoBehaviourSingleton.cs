using UnityEngine;

namespace JellyBubble
{
    /// <summary>
    /// Mono behaviour must be a singleton. Inherited by the class you want to make a singleton.
    /// to know more about singletons, see http://en.wikipedia.org/wiki/Singleton_pattern
    /// </summary>
    public abstract class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviourSingleton<T>
    {
        /// <summary>
        /// One static field per closed type T, so each subclass has its own instance.
        /// </summary>
        private static T m_Instance;
        public static bool isAlive = false;

        /// <summary>
        /// Returns the singleton instance, finding an existing one in the scene or creating a new one if none exists.
        /// </summary>
        public static T Instance
        {
            get
            {
                if (m_Instance == null)
                {              
                    // Searches the scene first, so an instance placed in the scene wins over
                    // creating a new one.
                    m_Instance = FindObjectOfType(typeof(T)) as T;                  
                    if (m_Instance == null)
                    {
                        m_Instance = new GameObject(typeof(T).ToString() + "(Singleton)", typeof(T)).GetComponent<T>();
                        // Only the created instance survives scene loads and gets Init; one found
                        // in the scene does neither.
                        DontDestroyOnLoad(m_Instance.gameObject);
                        isAlive = true;
                        m_Instance.Init();
                    }
                }
                return m_Instance;
            }
        }

        protected MonoBehaviourSingleton()
        {
            //hide constructor
        }

        /// <summary>
        /// Registers this object as the instance if none is set yet.
        /// </summary>
        void Awake()
        {
            // A later duplicate is kept alive but is never registered as the instance.
            if (m_Instance == null)
            {
                m_Instance = this as T;
                isAlive = true;
            }
        }



        /// <summary>
        /// Called once when the singleton object is created by the Instance getter.
        /// </summary>  
        public virtual void Init() { }

        /// <summary> 
        /// Clears the instance when the application quits.
        /// </summary> 
        protected void OnApplicationQuit()
        {
            // Clearing here stops a destroyed instance from being returned during shutdown.
            m_Instance = null;         
            isAlive = false;
        }
    }
}
