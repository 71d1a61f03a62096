/*
 * Drives the main menu: one button opens the map editor scene, and a map selector panel lets the
 * user step through the saved maps and start one in the play scene. MapSelector copies the map
 * manager's maps into a list, resets the index and shows the first map. NextMap and PreviousMap
 * wrap around that list. PlayMap stores the chosen map's name in PlayerPrefs before loading the
 * play scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

namespace SME
{
    public class MainMenu : MonoBehaviour
    {
        [Header("Panels")]
        public GameObject mainMenu;
        public GameObject mapSelectionMenu;

        [Header("Widgets")]
        public Text mapText;
        public Text descriptionText;
        public Text authorText;
        public RawImage previewImage;

        /// <summary>
        /// Null until MapSelector runs, which is why the navigation and play methods check it
        /// before indexing.
        /// </summary>
        private List<Map> maps;
        private int mapIndex = 0;

        private IEnumerator Start()
        {
            yield return new WaitForEndOfFrame(); // Wait for the end of the first frame so startup procedures can finish.
        }

        public void MapEditor()
        {
            Application.LoadLevel("SME_MapEditor");
        }

        public void MapSelector()
        {
            mainMenu.SetActive(false);
            mapSelectionMenu.SetActive(true);

            maps = new List<Map>();
            mapIndex = 0;

            foreach (KeyValuePair<string, Map> m in SnappyMapEditor.Instance.mapManager.GetMaps(true))
            {
                maps.Add(m.Value);
            }

            if (maps.Count > 0)
            {
                PopulateMapInfo(maps[mapIndex]);
            }
        }

        public void CancelMapSelector()
        {
            mainMenu.SetActive(true);
            mapSelectionMenu.SetActive(false);
        }

        public void NextMap()
        {
            if (maps == null || maps.Count == 0)
            {
                return;
            }
            // Wraps around: with 3 maps, index 2 goes to 0 here, and in PreviousMap index 0 goes
            // to 2.
            mapIndex++;
            if (mapIndex >= maps.Count)
            {
                mapIndex = 0;
            }
            PopulateMapInfo(maps[mapIndex]);
        }

        public void PreviousMap()
        {
            if (maps == null || maps.Count == 0)
            {
                return;
            }
            mapIndex--;
            if (mapIndex < 0)
            {
                mapIndex = maps.Count - 1;
            }
            PopulateMapInfo(maps[mapIndex]);
        }

        public void PlayMap()
        {
            if (maps == null || maps.Count == 0)
            {
                return;
            }
            // The map name is carried across the scene load through PlayerPrefs under the key
            // SME_MapName.
            PlayerPrefs.SetString("SME_MapName", maps[mapIndex].GetName());
            Application.LoadLevel("SME_PlayScene");
        }

        private void PopulateMapInfo(Map m)
        {
            mapText.text = m.GetName();
        }
    }
}
