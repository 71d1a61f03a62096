/*
 * Brings the locally stored levels in line with a level list served over HTTP, then hands the
 * result to the multiplayer and map-editor singletons. Start fetches the list and compares it line
 * by line with the copy saved as update.data. It downloads only the levels whose lines are new or
 * changed, as one zip, and extracts it into the levels folder. It then fills
 * MultiplayerHandler.Instance.LevelFiles, loads the maps, reconciles saved per-level progress in
 * user.data, and deactivates itself a second later. Update runs alongside and raises a connection
 * dialog if the first response is slow, and hasErrorMessageShown keeps every failure path to a
 * single dialog.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using ProgressBar;
using VoxelBusters.NativePlugins;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using SME;
using ICSharpCode.SharpZipLib.Zip;

public class GameUpdater : MonoBehaviour
{
    public ProgressRadialBehaviour progressBar;
    /// <summary>
    /// These paths are filled in Start only after the list response arrives, so they stay empty
    /// until then.
    /// </summary>
    string UpdateFilePath = string.Empty;
    string LevelsFolder = string.Empty;
    string TempFolder = string.Empty;
    string UserGameDataFilePath = string.Empty;

    /// <summary>
    /// The list request; Update checks it to decide whether to time out.
    /// </summary>
    WWW www;

    /// <summary>
    /// Seconds counted by Update while the bar stays low; it stops growing once the timeout dialog
    /// fires.
    /// </summary>
    float timePassed = 0;

    /// <summary>
    /// Set by whichever path shows an error dialog first, so the download failure and the timeout
    /// never both show one.
    /// </summary>
    bool hasErrorMessageShown;

    private IEnumerator Start()
    {
        // A fresh GUID is appended on each call, so every request URL differs from the last.
        www = new WWW("http://www.game-updates.example/gameadmin/updates.php?hash=" + Guid.NewGuid().ToString());
        yield return www;

        // On a network error Start stops here: no folders, level list or user data are touched,
        // and the updater object stays active.
        if (!string.IsNullOrEmpty(www.error))
        {
            yield break;
        }
        var remoteData = www.text;

        // Update treats a bar value under 40 after ten seconds as a stalled request, so this raise
        // is what ends that check.
        progressBar.IncrementValue(50);
        

        UpdateFilePath = Path.Combine(Application.persistentDataPath, "update.data");
        UserGameDataFilePath = Path.Combine(Application.persistentDataPath, "user.data");
        LevelsFolder = Path.Combine(Application.persistentDataPath, "levels");
        TempFolder = Path.Combine(Application.temporaryCachePath, "updatefiles");
        // The levels folder must exist before UnzipFile writes into it and before the map manager
        // reads from it.
        if (!Directory.Exists(LevelsFolder))
        {
            Directory.CreateDirectory(LevelsFolder);
        }

        if (!Directory.Exists(TempFolder))
        {
            Directory.CreateDirectory(TempFolder);
        }

        // local data exists
        if (File.Exists(UpdateFilePath))
        {
            // remote file exists
            if (remoteData.Length > 0)
            {
                // checking for updates
                if (!remoteData.Equals(File.ReadAllText(UpdateFilePath)))
                {
                    // New updates are available!

                    var remoteLines = remoteData.Split('\n');
                    var localLines = File.ReadAllLines(UpdateFilePath);

                    // Whole lines are compared, so a level whose line changed in any field after
                    // the '|' is fetched again. Example: local {a|1}, remote {a|2, b|1} gives a
                    // and b. Levels dropped from the remote list are not deleted here; they only
                    // leave LevelFiles once update.data is rewritten.
                    var onlyNew = remoteLines.Except(localLines).Select(a => a.Split('|')[0]);
                    if (onlyNew.Count() > 0)
                    {
                        yield return DownloadLevelFiles(onlyNew);
                        progressBar.IncrementValue(55);
                    }
                    // The remote list is saved only after the download step, so the next start
                    // compares against the list just fetched.
                    File.WriteAllText(UpdateFilePath, remoteData);
                }
                else
                {
                    progressBar.IncrementValue(50);
                }
            }
        }
        else if (remoteData.Length > 0)
        {
            // On a first start with no saved list, every level named in the remote list is
            // downloaded.
            var lines = remoteData.Split('\n');
            var levelNames = new List<string>();
            foreach (var file in lines.ToList())
            {
                var levelName = file.Split('|')[0];
                levelNames.Add(levelName);
            }
            yield return DownloadLevelFiles(levelNames);
            progressBar.IncrementValue(55);
            File.WriteAllText(UpdateFilePath, remoteData);
        }

        // An empty answer on the first start writes no update file: there are no levels yet.
        var files = File.Exists(UpdateFilePath) ? File.ReadAllLines(UpdateFilePath) : new string[0];
        foreach (var file in files)
        {
            // LevelFiles is built from the saved list rather than from the folder contents, and
            // must be filled before CheckUserGameData reconciles progress against it.
            MultiplayerHandler.Instance.LevelFiles.Add(file.Split('|')[0]);
        }
        SnappyMapEditor.Instance.mapDirectoryBuild = LevelsFolder;
        SnappyMapEditor.Instance.mapManager.LoadMapsFromBuildDirectory();
        CheckUserGameData();
        MultiplayerHandler.Instance.UpdateComplete();
        StartCoroutine("UploadComplete");
    }

    /// <summary>
    /// Requests all named levels in one call, each as a files[] query parameter, so a and b become
    /// files[]=a&amp;files[]=b, and expects a zip back. The response is written to the temp folder
    /// and extracted over the levels folder.
    /// </summary>
    IEnumerator DownloadLevelFiles(IEnumerable<string> files)
    {
        var allFiles = string.Join("&files[]=", files.ToArray());
        WWW www = new WWW("http://www.game-updates.example/gameadmin/get_updates.php?files[]=" + allFiles);
        yield return www;

        File.WriteAllBytes(Path.Combine(TempFolder, "update.zip"), www.bytes);

        if(!UnzipFile(Path.Combine(TempFolder, "update.zip"), LevelsFolder))
        {
            NPBinding.UI.ShowAlertDialogWithSingleButton("Update Failed", "This could be related to your internet connection. Please check and try again.", "Ok");
            hasErrorMessageShown = true;
            // Throwing ends this coroutine with the dialog already shown.
            throw new System.Exception("Update failed");
        }
    }

    /// <summary>
    /// Extracts every entry of zipFile under destPath and returns false on any exception, including
    /// a missing or malformed archive; files written before the failure stay on disk.
    /// </summary>
    bool UnzipFile(string zipFile, string destPath)
    {
        try
        {
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(destPath) ? "." : destPath);
            // The trailing separator makes the prefix test below exact; without it, a path in a
            // sibling folder such as levels2 would pass the check for levels.
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            using (ZipInputStream s = new ZipInputStream(File.Open(zipFile, FileMode.Open, FileAccess.Read)))
            {
                ZipEntry theEntry;
                while ((theEntry = s.GetNextEntry()) != null)
                {
                    string entryPath = Path.GetFullPath(Path.Combine(basePath, theEntry.Name));
                    // Entries whose name resolves outside the destination, for example through ..
                    // segments or a rooted path, are skipped rather than written.
                    if (!entryPath.StartsWith(basePath, StringComparison.Ordinal))
                    {
                        continue;
                    }
                    string directoryName = Path.GetDirectoryName(theEntry.Name);
                    string fileName = Path.GetFileName(theEntry.Name);
                    if (directoryName.Length > 0)
                    {
                        Directory.CreateDirectory(Path.Combine(destPath, directoryName));
                    }
                    // Entries with an empty file name are directory entries and only get the
                    // directory created above.
                    if (fileName != String.Empty)
                    {
                        using (FileStream streamWriter = File.Create(entryPath))
                        {
                            int size = 2048;
                            byte[] data = new byte[2048];
                            while (true)
                            {
                                // Read returns 0 at the end of the current entry, which ends the
                                // copy for this file.
                                size = s.Read(data, 0, data.Length);
                                if (size > 0)
                                {
                                    streamWriter.Write(data, 0, size);
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }

    public void Complete()
    {
    }

    /// <summary>
    /// Waits one second after the update finishes, then deactivates this object, which also stops
    /// Update's checks.
    /// </summary>
    IEnumerator UploadComplete()
    {
        yield return new WaitForSeconds(1f);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Reconciles saved per-level progress with LevelFiles and writes it back to user.data. Levels
    /// missing from the save are added as not completed, levels no longer listed are removed, and
    /// the rest keep their isCompleted flag. Example: saved {a done, c} with LevelFiles {a, b}
    /// gives {a done, b not done}. The result also becomes
    /// MultiplayerHandler.Instance.UserGameData.
    /// </summary>
    void CheckUserGameData()
    {
        List<LevelData> UserGameData = new List<LevelData>();

        if (File.Exists(UserGameDataFilePath))
        {
            FileStream file = File.Open(UserGameDataFilePath, FileMode.Open);
            try
            {
                // The binder limits what the file may contain to LevelData types; anything else
                // raises SerializationException, which is caught below.
                UserGameData = (List<LevelData>) new BinaryFormatter() { Binder = new LevelDataBinder() }.Deserialize(file);
            }
            catch (SerializationException)
            {
                // Unreadable user data starts anew: every level is added below.
            }
            file.Close();
            var toAdd = MultiplayerHandler.Instance.LevelFiles.Except(UserGameData.Select(a => a.levelName));
            foreach(var level in toAdd)
            {
                UserGameData.Add(new LevelData() { levelName = level, isCompleted = false });
            }

            var toRemove = UserGameData.Select(a => a.levelName).Except(MultiplayerHandler.Instance.LevelFiles).ToList();
            foreach(var level in toRemove)
            {
                // RemoveAll drops every entry with that name, duplicates included.
                UserGameData.RemoveAll(a => a.levelName == level);
            }
        }
        else
        {
            foreach(var level in MultiplayerHandler.Instance.LevelFiles)
            {
                UserGameData.Add(new LevelData() { levelName = level, isCompleted = false });
            }
        }

        MultiplayerHandler.Instance.UserGameData = UserGameData;
        // File.Create truncates any existing file, so the save is always fully replaced.
        var userfile = File.Create(UserGameDataFilePath);
        new BinaryFormatter().Serialize(userfile, UserGameData);
        userfile.Close();
    }

    void Update()
    {
        if (www != null)
        {
            // A bar still under 40 ten seconds in means the list response has not arrived; the
            // timer stops counting once this fires.
            if(timePassed > 10 && progressBar.Value < 40)
            {
                if(!hasErrorMessageShown)
                {
                    NPBinding.UI.ShowAlertDialogWithSingleButton("Connection Error", "Please check your internet connection and start the game again.", "Ok");
                    Debug.Log("Please check your internet connection and start the game again.");
                    hasErrorMessageShown = true;
                }
            }
            else
            {
                timePassed += Time.deltaTime;
            }
        }
        else
        {
            if (www.error != string.Empty && !hasErrorMessageShown)
            {
                NPBinding.UI.ShowAlertDialogWithSingleButton("Connection Error", "Please check your internet connection and start the game again.", "Ok");
                Debug.Log("Please check your internet connection and start the game again.");
                hasErrorMessageShown = true;
            }
        }
    }

    /// <summary>
    /// Allows only List&lt;LevelData&gt;, LevelData and LevelData[] to be created while reading
    /// user.data; any other type named in the stream throws.
    /// </summary>
    sealed class LevelDataBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            var type = Type.GetType(typeName + ", " + assemblyName);
            if (type == typeof(List<LevelData>) || type == typeof(LevelData) || type == typeof(LevelData[]))
            {
                return type;
            }
            throw new SerializationException("Unexpected type in user data: " + typeName);
        }
    }
}
