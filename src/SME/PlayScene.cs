/*
 * Runs the play scene. It switches the editor to play mode, then loads the map named in the
 * SME_MapName player preference, and hides the loading screen when the map manager calls back.
 * Escape toggles the pause panel, and MainMenu picks the 2D or 3D menu scene from the current
 * scene's name.
 */
using UnityEngine;

namespace SME
{
    public class PlayScene : MonoBehaviour
    {
        public GameObject loadingScreen;
        public GameObject pausePanel;

        private void Start()
        {
            // This is set before loading, so objects created by the load that check the mode in
            // Awake see play mode.
            SnappyMapEditor.Instance.SwitchToPlayMode();

            if (PlayerPrefs.HasKey("SME_MapName"))
            {
                LoadMap(PlayerPrefs.GetString("SME_MapName"));
            }
            else
            {
                Debug.LogWarning("Did you specify a map before loading this scene?");
            }
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (pausePanel.activeInHierarchy)
                {
                    pausePanel.SetActive(false);
                }
                else
                {
                    pausePanel.SetActive(true);
                }
            }
        }

        private void LoadMap(string mapName)
        {
            SnappyMapEditor.Instance.mapManager.LoadMap(mapName, true, OnDoneLoading);
        }

        private void OnDoneLoading(bool success, string msg)
        {
            Debug.Log("Map loaded: " + success + "   " + msg);
            // The loading screen is hidden whether or not the load succeeded; the result is only
            // logged.
            loadingScreen.SetActive(false);
        }

        public void MainMenu()
        {
            Application.LoadLevel(Application.loadedLevelName == "SME_PlayScene2D" ? "SME_MainMenu2D" : "SME_MainMenu");
        }

        public void Resume()
        {
            pausePanel.SetActive(false);
        }
    }
}
