/*
 * Shows the level list, loads levels through the map editor's map manager and shows the splashes
 * when a level ends. LoadLevel clears the old map and starts an asynchronous load whose result
 * comes back through LevelLoaded, which then hands over to the MultiplayerHandler. LevelFinished
 * and LevelFailed stop the time count, show a splash and raise one of the handler's waiting flags.
 * LevelFinished also records the best score and writes the whole level list to disk. The level
 * list, current level and last unlocked level all belong to the shared MultiplayerHandler
 * instance.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using MoreMountains.CorgiEngine;
using SME;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level selection screen, the level loading and the splashes shown when a level ends.
/// </summary>
public class LevelController : PersistentSingleton<LevelController>
{
    public GameObject LevelButtonPrefab;
    public Transform LevelItemsParent;

    public GameObject LoadingScreen;
    public GameObject LoadingLevelIndicator;
    public GameObject LoadingPeerDataIndicator;
    public GameObject WaitingForSyncIndicator;

    public GameObject ContinueSplash;
    public GameObject GameCompleteSplash;
    public GameObject RestartSplash;
    public GameObject NextLevelLoading;
    public GameObject RestartLoading;

    public GameObject PlayerOk;
    public GameObject PlayerNotOk;
    public GameObject PeerOk;
    public GameObject PeerNotOk;
    public GameObject PlayerRestartOk;
    public GameObject PlayerRestartNotOk;
    public GameObject PeerRestartOk;
    public GameObject PeerRestartNotOk;

    // Optional labels on the splashes.
    public Text PlayerNameLabel;
    public Text PeerNameLabel;
    public Text LevelScoreLabel;

    /// <summary>
    /// ResetSplashes also hides the loading screen and its indicator, so it must run before they
    /// are switched back on. The old map is cleared before the new load starts.
    /// </summary>
    public void LoadLevel(string levelName)
    {
        ResetSplashes();
        LoadingScreen.SetActive(true);
        LoadingLevelIndicator.SetActive(true);
        DestroyLevel();
        SnappyMapEditor.Instance.mapManager.LoadMap(levelName, false, LevelLoaded);
    }

    /// <summary>
    /// Callback of LoadMap. On failure the loading screen is left showing, an alert is raised and
    /// the game is disconnected.
    /// </summary>
    private void LevelLoaded(bool success, string message)
    {
        if (!success) {
            Debug.LogError("Level could not be loaded: " + message);
            NPBinding.UI.ShowAlertDialogWithSingleButton("Error", "The level could not be loaded.", "Ok", null);
            MultiplayerHandler.Instance.DisconnectFromGame();
            return;
        }
        LoadingLevelIndicator.SetActive(false);
        MultiplayerHandler.Instance.LevelLoadComplete();
    }

    /// <summary>
    /// Does nothing when the editor instance or its map manager is missing, so it can run before
    /// any map exists.
    /// </summary>
    public void DestroyLevel()
    {
        if (SnappyMapEditor.Instance != null && SnappyMapEditor.Instance.mapManager != null) {
            SnappyMapEditor.Instance.mapManager.ClearMap();
        }
    }

    /// <summary>
    /// Rebuilds one button per entry of UserGameData. Destroy only takes effect at the end of the
    /// frame, so the old children are still present until then.
    /// </summary>
    public void RefreshLevelItems()
    {
        foreach (Transform child in LevelItemsParent) {
            Destroy(child.gameObject);
        }
        MultiplayerHandler handler = MultiplayerHandler.Instance;
        for (int i = 0; i < handler.UserGameData.Count; i++) {
            GameObject item = Instantiate(LevelButtonPrefab);
            item.transform.SetParent(LevelItemsParent, false);
            LevelButton button = item.GetComponent<LevelButton>();
            button.levelId = i;
            // The label is 1-based while levelId stays 0-based, so entry 0 shows as level 1.
            button.SetText((i + 1).ToString(), handler.UserGameData[i].score.ToString());
            // Levels after the first uncompleted one are locked; -1 means every level is completed.
            item.GetComponent<Button>().interactable = handler.playerLastLevel == -1 || i <= handler.playerLastLevel;
        }
    }

    public void ResetSplashes()
    {
        // Null entries are skipped, so any of these objects may be left unassigned.
        GameObject[] all = {
            ContinueSplash, GameCompleteSplash, RestartSplash, NextLevelLoading, RestartLoading,
            PlayerOk, PlayerNotOk, PeerOk, PeerNotOk, PlayerRestartOk, PlayerRestartNotOk, PeerRestartOk, PeerRestartNotOk,
            LoadingScreen, LoadingLevelIndicator, LoadingPeerDataIndicator, WaitingForSyncIndicator
        };
        foreach (GameObject go in all) {
            if (go != null) {
                go.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Called when a level is won.
    /// </summary>
    public void LevelFinished(string playerName, string peerName, int score)
    {
        MultiplayerHandler handler = MultiplayerHandler.Instance;
        handler.DontCountTime();
        LevelData level = handler.UserGameData[handler.currentLevel];
        level.isCompleted = true;
        // Only the best score is kept: a stored 120 and a new 90 leave 120.
        level.score = Mathf.Max(level.score, score);
        // Runs after the completed flag is set and before the list is saved.
        handler.GetLastLevel();
        SaveUserGameData(handler.UserGameData);
        ShowNames(playerName, peerName);
        if (LevelScoreLabel != null) {
            LevelScoreLabel.text = score.ToString();
        }
        // With 5 levels, finishing level index 4 shows the game-complete splash, and
        // waitingForNextLevel is not set.
        if (handler.currentLevel == handler.UserGameData.Count - 1) {
            // There is no next level to vote for; the splash leads back to the main menu.
            GameCompleteSplash.SetActive(true);
        } else {
            ContinueSplash.SetActive(true);
            handler.waitingForNextLevel = true;
        }
    }

    /// <summary>
    /// Unlike LevelFinished, this saves nothing and leaves the score untouched.
    /// </summary>
    public void LevelFailed(string playerName, string peerName)
    {
        MultiplayerHandler handler = MultiplayerHandler.Instance;
        handler.DontCountTime();
        ShowNames(playerName, peerName);
        RestartSplash.SetActive(true);
        handler.waitingForRestart = true;
    }

    private void ShowNames(string playerName, string peerName)
    {
        if (PlayerNameLabel != null) {
            PlayerNameLabel.text = playerName;
        }
        if (PeerNameLabel != null) {
            PeerNameLabel.text = peerName;
        }
    }

    // Written as GameUpdater writes the user data file.
    private static void SaveUserGameData(List<LevelData> data)
    {
        // File.Create overwrites any existing file, so every save replaces the whole list.
        FileStream file = File.Create(Path.Combine(Application.persistentDataPath, "user.data"));
        new BinaryFormatter().Serialize(file, data);
        file.Close();
    }
}
