/*
 * Fills a scrolling two-column grid of ObjectIcon buttons, one per prefab in the current prefab
 * group. Each time the component is enabled, it falls back to the first prefab group when no group
 * is set. It then clears the old buttons and builds new ones from the prefab manager's prefabs and
 * icons.
 */
using UnityEngine;

namespace SME
{
    public class ObjectList : MonoBehaviour
    {
        public float column1XPosition;
        public float column2XPosition;
        public float startingYPosition;
        public float buttonHeight;
        public ObjectIcon prefabButton;
        public RectTransform content;

        private void OnEnable()
        {
            SetDefaultPrefabGroup();
            ClearList();
            DisplayObjectList();
        }

        private void SetDefaultPrefabGroup()
        {
            // Requires prefabGroups to have at least one entry whenever no group name is set.
            if (SnappyMapEditor.Instance.currentPrefabGroup.name == string.Empty)
            {
                SnappyMapEditor.Instance.currentPrefabGroup = SnappyMapEditor.Instance.prefabGroups[0];
            }
        }

        public void DisplayObjectList()
        {
            // Icons fill the left column, then the right; counter moves to the next row only after
            // the right column. Five prefabs land in rows 0, 0, 1, 1, 2 and counter ends at 2, so
            // the content height is 3 * buttonHeight + |startingYPosition|.
            int k = 1; // 1 for first column, 2 for second column
            int counter = 0;
            foreach (GameObject p in SnappyMapEditor.Instance.prefabManager.GetPrefabsInPrefabGroup(SnappyMapEditor.Instance.currentPrefabGroup.name))
            {
                ObjectIcon newIcon = Instantiate(prefabButton);

                Texture2D tex = SnappyMapEditor.Instance.prefabManager.GetPrefabIcon(SnappyMapEditor.Instance.currentPrefabGroup.name, p.name);
                // The sprite spans the whole icon texture with a centred pivot. The prefab manager
                // must return a texture here, since its width and height are read.
                Sprite image = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                newIcon.SetInfo(image, p.name);

                newIcon.transform.SetParent(content.transform, false);
                newIcon.transform.localScale = Vector3.one;

                if (k == 1)
                {
                    newIcon.transform.localPosition = new Vector3(column1XPosition, startingYPosition - (buttonHeight * counter), 0);
                    k = 2;
                }
                else
                {
                    newIcon.transform.localPosition = new Vector3(column2XPosition, startingYPosition - (buttonHeight * counter), 0);
                    k = 1;
                    counter++;
                }
            }
            content.sizeDelta = new Vector2(content.sizeDelta.x, (counter + 1) * buttonHeight + Mathf.Abs(startingYPosition));
        }

        /// <summary>
        /// Removes all child nodes of the content node.
        /// </summary>
        public void ClearList()
        {
            for (int i = 0; i < content.transform.childCount; i++)
            {
                Destroy(content.transform.GetChild(i).gameObject);
            }
        }
    }
}
