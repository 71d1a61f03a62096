/*
 * Shows the object's direct children in play mode and hides them in edit mode, once in Awake.
 * Deeper descendants follow their parent's active state, and later mode changes are not applied.
 */
using UnityEngine;

namespace SME
{
    public class ToggleChildren : MonoBehaviour
    {
        private void Awake()
        {
            if (SnappyMapEditor.Instance.IsInEditMode())
            {
                DeactivateChildren();
            }
            else if (SnappyMapEditor.Instance.IsInPlayMode())
            {
                ActivateChildren();
            }
        }

        private void ActivateChildren()
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(true);
            }
        }

        private void DeactivateChildren()
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(false);
            }
        }
    }
}
