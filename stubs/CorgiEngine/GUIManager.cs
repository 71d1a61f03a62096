// Stand-in for the Corgi Engine's GUIManager: the HUD's pause screen.
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
    public class GUIManager : MonoBehaviour
    {
        public GameObject PauseScreen;

        static GUIManager _instance;

        public static GUIManager Instance
        {
            get
            {
                if (_instance == null)
                    _instance = FindObjectOfType<GUIManager>();
                return _instance;
            }
        }

        protected virtual void Awake()
        {
            _instance = this;
        }

        public virtual void SetPause(bool state)
        {
            if (PauseScreen != null)
                PauseScreen.SetActive(state);
        }
    }
}
