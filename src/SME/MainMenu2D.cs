/*
 * Drives a 2D main menu with two panels. One button loads the editor scene, and the map browser
 * lists maps reloaded from disk, steps through them in a loop and starts the play scene with the
 * chosen one. maps and mapIndex are filled by MapSelector; the browsing and play methods do
 * nothing before that or when there are no maps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

namespace SME
{
    public class MainMenu2D : MonoBehaviour
    {
        [Header("Panels")]
        public GameObject mainMenu;
        public GameObject mapSelectionMenu;

        [Header("Widgets")] public Text mapText;
        public Text descriptionText;
        public Text authorText;
        public RawImage previewImage;

        /// <summary>
        /// Null until MapSelector runs; NextMap, PreviousMap and PlayMap check for that.
        /// </summary>
        private List<Map> maps;
        private int mapIndex;


        // Use this for initialization
        IEnumerator Start()
        {
            // Only waits for the end of the first frame; nothing else happens.
            yield return new WaitForEndOfFrame();

        }

        public void MapEditor()
        {
            Application.LoadLevel("SME_MapEditor2D");
        }

        public void MapSelector()
        {
            mainMenu.SetActive(false);
            mapSelectionMenu.SetActive(true);

            maps = new List<Map>();
            mapIndex = 0;

            // reloadFromDisk makes each opening of the browser read the saved maps again; only the
            // values of the name-keyed dictionary are kept.
            foreach (KeyValuePair<string, Map> map in SnappyMapEditor.Instance.mapManager.GetMaps(reloadFromDisk: true))
            {
                maps.Add(map.Value);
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

            mapIndex++;
            // Wraps around: with 3 maps, index 2 moves to 0, and PreviousMap wraps 0 back to 2.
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

            // The selected map's name is stored in PlayerPrefs under SME_MapName before the play
            // scene loads.
            PlayerPrefs.SetString("SME_MapName", maps[mapIndex].GetName());

            Application.LoadLevel("SME_PlayScene2D");
        }

        private void PopulateMapInfo(Map m)
        {
            // Only the map's name is written to the widgets.
            mapText.text = m.GetName();
        }
    }
}
