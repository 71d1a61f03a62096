/*
 * Builds a vertical list of toggle buttons, one for each map the map manager reports, and passes
 * the user's choice on to MapEditorUIManager. Awake clears the content node, fills it, and turns
 * the first option on. Update then watches which toggle is on and sends each newly chosen map name
 * to SelectMap for preview. ConfirmButton sends the current one to ConfirmLoadMap. The label text
 * on each toggle is the only link back to its map.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace SME
{
    public class LoadMapList : MonoBehaviour
    {
        public float xPosition;
        public float startingYPosition;
        public float buttonHeight;
        public GameObject mapOptionButton;
        public RectTransform content;
        public ToggleGroup toggleGroup;

        /// <summary>
        /// Toggles in creation order. Update and ConfirmButton scan this list and stop at the first
        /// one that is on.
        /// </summary>
        private List<Toggle> options;
        /// <summary>
        /// The last toggle reported to SelectMap, so the preview is refreshed once per change
        /// rather than every frame.
        /// </summary>
        private Toggle lastOption;

        private void Awake()
        {
            options = new List<Toggle>();
            
            ClearList();
            DisplayPrefabGroupList();
        }

        public void DisplayPrefabGroupList()
        {
            int i = 0;
            foreach (KeyValuePair<string, Map> m in SnappyMapEditor.Instance.mapManager.GetMaps(true))
            {
                GameObject newOption = Instantiate(mapOptionButton);
                newOption.GetComponent<Toggle>().group = toggleGroup;
                options.Add(newOption.GetComponent<Toggle>());
                newOption.GetComponentInChildren<Text>().text = m.Value.GetName();

                newOption.transform.SetParent(content.transform, false);
                newOption.transform.localScale = Vector3.one;

                // Each row sits buttonHeight below the previous one. The content height covers one
                // extra row plus the start offset: for 3 maps, buttonHeight 30 and
                // startingYPosition -20, it is 4 * 30 + 20 = 140.
                newOption.transform.localPosition = new Vector3(xPosition, startingYPosition - (buttonHeight * i), 0);

                i++;
            }
            content.sizeDelta = new Vector2(content.sizeDelta.x, (i + 1) * buttonHeight + Mathf.Abs(startingYPosition));

            if (options.Count > 0)
            {
                // Turning the first toggle on lets the next Update push that map's details into
                // the preview without a click. With no maps, no toggle is on and ConfirmButton
                // does nothing.
                options[0].Select();
                options[0].isOn = true;
            }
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

        private void Update()
        {
            foreach (Toggle t in options)
            {
                if (t.isOn)
                {
                    if (lastOption != t)
                    {
                        lastOption = t;
                        MapEditorUIManager.Instance.SelectMap(t.GetComponentInChildren<Text>().text);
                    }
                    break;
                }
            }
        }

        public void ConfirmButton()
        {
            string selectedName = null;
            foreach (Toggle t in options)
            {
                if (t.isOn)
                {
                    selectedName = t.GetComponentInChildren<Text>().text;
                    break;
                }
            }
            
            if (selectedName != null)
            {
                MapEditorUIManager.Instance.ConfirmLoadMap(selectedName);
            }
        }
    }
}
