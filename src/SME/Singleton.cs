using UnityEngine;

namespace SME
{
    /// <summary>
    /// Generic singleton template
    /// </summary>
    /// <typeparam name="T">The type of the singleton</typeparam>
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        /// <summary>
        /// The instance of the singleton
        /// </summary>
        private static T instance;

        /// <summary>
        /// Get the singleton instance
        /// </summary>
        public static T Instance
        {
            get
            {
                // Finds an instance in the scene on first use when none has been cached yet. It
                // stays null if the scene has none.
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                }

                return instance;
            }
            private set
            {
                instance = value;
            }
        }

        /// <summary>
        /// Is this singleton allowed to destroy other instances of it in the scene
        /// </summary>
        public bool destroyExtraInstances;

        /// <summary>
        /// Is this singleton persistant accross scenes
        /// </summary>
        public bool persistant;

        /// <summary>
        /// Called when the object is loaded. Performs the necessary singleton
        /// checks to ensure it is operating properly or not
        /// </summary>
        protected virtual void Awake()
        {
            // Reading Instance here also fills the cache, so a later lookup returns this object if
            // it is the one found.
            if (Instance == null)
            {
                Debug.LogError("Null instance of " + typeof(T));
            }

            // With destroyExtraInstances set, any copy other than the found instance destroys its
            // whole GameObject.
            if (destroyExtraInstances == true && Instance != this)
            {
                Destroy(this.gameObject);
            }

            // This still runs on a copy that has just been destroyed, because Destroy only takes
            // effect at the end of the frame.
            if (persistant == true)
            {
                DontDestroyOnLoad(this.gameObject);
            }
        }
    }
}
