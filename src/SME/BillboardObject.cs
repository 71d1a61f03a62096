/*
 * Turns its object each frame to face along the line from the main camera. At start in play mode,
 * it removes the object if it is marked to show only in edit mode.
 */
using UnityEngine;

namespace SME
{
    public class BillboardObject : MonoBehaviour
    {
        public bool onlyShowInEditMode = true;

        private void Start()
        {
            if (SnappyMapEditor.Instance.IsInPlayMode() && onlyShowInEditMode)
            {
                Destroy(this.gameObject);
            }
        }

        private void LateUpdate()
        {
            if (Camera.main != null)
            {
                transform.rotation = Quaternion.LookRotation(transform.position - Camera.main.transform.position);
            }
        }
    }
}
