// Stand-in for Unity's UnityEngine.EventSystems: UIBehaviour (base of the UI components) and
// EventSystem (current, the selected object; no UI raycasting, so the pointer is never over the UI).
using System;
using System.Linq;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem fallback;
        [NonSerialized] GameObject selected;

        // The first enabled EventSystem in the scene; without one, a stand-in outside the scene.
        public static EventSystem current
        {
            get
            {
                EventSystem e = Host.SceneComponents<EventSystem>().FirstOrDefault(s => s.isActiveAndEnabled);
                if (e != null) return e;
                return fallback ?? (fallback = (EventSystem)Activator.CreateInstance(typeof(EventSystem), true));
            }
        }

        internal static void ResetCurrent() { fallback = null; }

        public GameObject currentSelectedGameObject { get { return selected == null ? null : selected; } }

        public void SetSelectedGameObject(GameObject selected)
        {
            GameObject old = currentSelectedGameObject;
            if (old == selected) return;
            this.selected = selected;
            if (old != null) foreach (UI.Selectable s in old.GetComponents<UI.Selectable>()) s.OnSelectionChanged(false);
            if (selected != null) foreach (UI.Selectable s in selected.GetComponents<UI.Selectable>()) s.OnSelectionChanged(true);
        }

        public bool IsPointerOverGameObject() { return false; }
    }
}
