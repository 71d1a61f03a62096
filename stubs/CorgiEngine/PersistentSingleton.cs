// Stand-in for the Corgi Engine's PersistentSingleton<T>: one instance that survives scene loads.
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
    public class PersistentSingleton<T> : MonoBehaviour where T : Component
    {
        protected static T _instance;

        // Found in the scene when not set; as in the Corgi Engine, created when the scene has none.
        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                    if (_instance == null)
                        _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
                return _instance;
            }
        }

        // The first instance is kept and survives scene loads; later copies are destroyed.
        protected virtual void Awake()
        {
            if (_instance == null)
                _instance = this as T;
            if (_instance == this)
                DontDestroyOnLoad(gameObject);
            else
                Destroy(gameObject);
        }
    }
}
