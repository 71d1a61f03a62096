/*
 * A button for one prefab in the object list: it shows the prefab's icon and name, and sends that
 * name to MapEditorUIManager.HandleObjectSelection when clicked.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SME
{
    public class ObjectIcon : MonoBehaviour
    {
        public Image icon;
        public Text label;

        public void SetInfo(Sprite icon, string prefabName)
        {
            // A null sprite keeps whatever image the button already has.
            if (icon != null)
            {
                this.icon.sprite = icon;
            }
            label.text = prefabName;
        }

        public void IconClicked()
        {
            MapEditorUIManager.Instance.HandleObjectSelection(label.text);
        }
    }
}
