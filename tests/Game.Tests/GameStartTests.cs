/*
 * Runs the game scene against a local update server that serves this test's own copy of the
 * example levels. It checks the first download, the user data merge across restarts, the menus,
 * and the alerts shown for a failed update. The constructor copies the levels into a new temp
 * folder. Start then points the game at a server over that folder. Tests change that folder's
 * files between Restart calls to act as new, changed or removed levels. The game's data folder is
 * left alone by Restart, so downloaded levels and user.data from one start are what the next start
 * sees.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using MoreMountains.CorgiEngine;
using SME;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class GameStartTests : GameTest
    {
        /// <summary>
        /// A GUID names the folder, so test instances never share or overwrite each other's served
        /// files.
        /// </summary>
        readonly string served = Path.Combine(Path.GetTempPath(), "sme-tests", Guid.NewGuid().ToString("N"));

        /// <summary>
        /// This is where the game is expected to unpack downloaded levels. Downloaded and the
        /// later-start test read and clear it.
        /// </summary>
        string LevelsFolder { get { return Path.Combine(Application.persistentDataPath, "levels"); } }

        public GameStartTests()
        {
            // The folder is new, so File.Copy below never meets an existing file. Tests edit only
            // this copy, never the example levels.
            Directory.CreateDirectory(served);
            foreach (string file in Directory.GetFiles(Levels)) File.Copy(file, Path.Combine(served, Path.GetFileName(file)));
        }

        // The game starts with its update URLs answered by the server (the stand-in by default).
        void Start(UpdateServer answering = null)
        {
            // Null means a normal server over the copied folder. Passing one in lets a test use a
            // disposed or zip-changing server. Keeping it in the field lets the base Dispose close
            // it.
            server = answering ?? new UpdateServer(served);
            StartGame();
        }

        // The game started again on the same data folder, after the update of the last start.
        void Restart()
        {
            // Resetting the Photon and host state makes the scene load as a fresh start, while the
            // data folder is kept. The 60 frames give the update time to finish, because callers
            // assert right after.
            PhotonHost.Reset();
            Host.Reset();
            Host.LoadScene("Game");
            Host.RunFrame();
            play.Do("frames 60");
        }

        /// <summary>
        /// Names are sorted so assertions can compare against fixed arrays whatever order the
        /// directory lists them in.
        /// </summary>
        string[] Downloaded() { return Directory.GetFiles(LevelsFolder).Select(Path.GetFileName).OrderBy(n => n).ToArray(); }

        static LevelData Level(string name, bool completed = false, int score = 0)
        {
            return new LevelData { levelName = name, isCompleted = completed, score = score };
        }

        static string Names(IEnumerable<LevelData> levels)
        {
            // For example, a completed Level1 and an open Level2 give "Level1.xml+ Level2.xml-".
            // List order is kept, so assertions also check order.
            return string.Join(" ", levels.Select(l => l.levelName + (l.isCompleted ? "+" : "-")));
        }

        List<Button> LevelButtons()
        {
            // Buttons come back in hierarchy order, which the tests take to be level order.
            return Handler.LevelScreen.GetComponentsInChildren<LevelButton>().Select(b => b.GetComponent<Button>()).ToList();
        }

        [Fact]
        public void TheFirstStartDownloadsAllLevelsLoadsThemCreatesTheUserDataAndHidesTheUpdateScreen()
        {
            Start();
            // No frames have run yet, so the update screen is still up. The 60 frames below let
            // the download finish.
            Assert.Equal("True", play.Do("print UpdateScreen.activeSelf"));
            play.Do("frames 60");

            Assert.Equal(new[] { "Level1.xml", "Level2.xml", "Level3.xml" }, Downloaded());
            foreach (string level in Downloaded()) Assert.NotNull(SnappyMapEditor.Instance.mapManager.GetMap(level));
            Assert.Equal("Level1.xml- Level2.xml- Level3.xml-", Names(ReadUserData()));
            Assert.Equal("Level1.xml- Level2.xml- Level3.xml-", Names(Handler.UserGameData));
            // With no level completed, the last playable level is index 0. A progress value of 100
            // shows the update ran to its end.
            Assert.Equal("0", play.Do("print MultiplayerHandler.playerLastLevel"));
            Assert.Equal("100", play.Do("print ProgressBar:ProgressRadialBehaviour.Value"));
            Assert.Equal("False", play.Do("print UpdateScreen.activeSelf"));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void AnEmptyLevelListOnTheFirstStartStillFinishesTheUpdate()
        {
            // With nothing to serve, the level list is empty, and the update must still close its
            // screen.
            foreach (string file in Directory.GetFiles(served)) File.Delete(file);
            Start();
            play.Do("frames 60");

            Assert.Empty(Host.Exceptions);
            Assert.Empty(Handler.LevelFiles);
            Assert.Equal("False", play.Do("print UpdateScreen.activeSelf"));
        }

        [Fact]
        public void StartUpNamesAGuestConnectsShowsTheMenuAndSpawnsStoppedCharactersAtTheStarts()
        {
            Start();

            // The name is "Guest" plus four digits from 5000 to 8999.
            Assert.Matches("^Guest[5-8][0-9]{3}$", PhotonNetwork.playerName);
            Assert.True(PhotonNetwork.connected);
            Assert.Equal(1, Count("Social: authentication is not available"));
            Assert.Equal("True", play.Do("print MainMenu.activeSelf"));
            Assert.Equal("True", play.Do("print UpdateScreen.activeSelf"));
            Assert.Equal("False", play.Do("print LevelScreen.activeSelf"));
            Assert.Equal("False", play.Do("print SlowConnectionScreen.activeSelf"));
            CorgiController player = Handler.ThisPlayer;
            Assert.Equal("Fireboy(Clone)", player.name);
            // The local player stands at LevelStart0 and the peer stands at LevelStart1.
            Play.Near(GameObject.Find("LevelStart0").transform.position, player.transform.position);
            Play.Near(GameObject.Find("LevelStart1").transform.position, Handler.Peer.transform.position);
            // While the menu shows, characters are held still: no gravity, a kinematic body, and
            // head and body hidden.
            Assert.Equal(0f, player.Parameters.Gravity);
            Assert.True(player.GetComponent<Rigidbody2D>().isKinematic);
            Assert.False(player.transform.Find("Head").gameObject.activeSelf);
            Assert.False(player.transform.Find("Body").gameObject.activeSelf);
        }

        [Fact]
        public void BothPlayButtonsListTheLevelsWithScoresAndAPlayableButtonPlaysItsLevel()
        {
            Start();
            // The file is written after Start but before any frame runs, so the update merges it
            // and keeps Level1's completion and score.
            WriteUserData(Level("Level1.xml", true, 150), Level("Level2.xml"), Level("Level3.xml"));
            play.Do("frames 60", "press Play");
            Assert.Equal("True", play.Do("print LevelScreen.activeSelf"));
            Assert.Equal(3, LevelButtons().Count);

            play.Do("press PlaySingle");
            List<Button> buttons = LevelButtons();
            Assert.Equal(new[] { "1", "2", "3" }, buttons.Select(b => b.GetComponent<LevelButton>().Text.text));
            Assert.Equal(new[] { "Score: 150", "Score: 0", "Score: 0" }, buttons.Select(b => b.GetComponent<LevelButton>().ScoreText.text));
            // Only levels up to one past the last completed are playable. Level1 is done, so
            // Level1 and Level2 are open and Level3 is locked.
            Assert.Equal(new[] { true, true, false }, buttons.Select(b => b.interactable));

            // Pressing the locked level keeps the screen open. Pressing 2 sets the zero-based
            // current level to 1 and closes the screen.
            play.Do("press 3");
            Assert.Equal("True", play.Do("print LevelScreen.activeSelf"));
            play.Do("press 2");
            Assert.Equal("1", play.Do("print MultiplayerHandler.currentLevel"));
            Assert.Equal("False", play.Do("print LevelScreen.activeSelf"));
        }

        [Fact]
        public void RateUsOpensTheStoreAndLeaderboardsGoesToThePlatformWhichNeedsASignIn()
        {
            Start();
            play.Do("press RateUs", "press Leaderboards");

            Assert.Equal(1, Count("OpenURL: market://details?id=com.talririo.fwonline"));
            Assert.Equal(1, Count("ShowLeaderboardUI can only be called after authentication."));
        }

        [Fact]
        public void WithTheServerDownTheConnectionErrorShowsOnceAfterTenSeconds()
        {
            // Disposing the server before the game starts leaves nothing listening on its port, so
            // every request fails.
            UpdateServer down = new UpdateServer(served);
            down.Dispose();
            Start(down);
            // The alert must appear once between frame 450 and frame 550, and it is not repeated
            // in the 200 frames after.
            play.Do("frames 450");
            Assert.Equal(0, Count("[Alert] Connection Error"));

            play.Do("frames 100");
            Assert.Equal(1, Count("[Alert] Connection Error"));
            play.Do("frames 200");
            Assert.Equal(1, Count("[Alert] Connection Error"));
            Assert.Equal("True", play.Do("print UpdateScreen.activeSelf"));
        }

        [Fact]
        public void ABrokenZipShowsTheUpdateFailedAlert()
        {
            // The HTTP request succeeds but the body is not a zip. That must give "Update Failed"
            // and not "Connection Error".
            Start(new ZipChanging(served, zip => Encoding.ASCII.GetBytes("not a zip")));
            play.Do("frames 600");

            Assert.Equal(1, Count("[Alert] Update Failed"));
            Assert.Equal(0, Count("[Alert] Connection Error"));
            Assert.Equal("True", play.Do("print UpdateScreen.activeSelf"));
        }

        [Fact]
        public void AZipEntryPointingOutsideTheLevelsFolderIsSkipped()
        {
            Start(new ZipChanging(served, zip =>
            {
                // leaveOpen keeps the stream usable after the archive is disposed. Disposing is
                // what writes the new entry and the zip's central directory, so ToArray must come
                // after it.
                MemoryStream stream = new MemoryStream();
                stream.Write(zip);
                using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Update, true))
                using (StreamWriter entry = new StreamWriter(archive.CreateEntry("../outside.xml").Open()))
                    entry.Write("<Map/>");
                return stream.ToArray();
            }));
            play.Do("frames 60");

            // The entry's path resolves to the data folder, one level above the levels folder. The
            // real levels still unpack.
            Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "outside.xml")));
            Assert.Equal(new[] { "Level1.xml", "Level2.xml", "Level3.xml" }, Downloaded());
        }

        [Fact]
        public void ALaterStartDownloadsOnlyTheNewListLinesAndNothingForAnUnchangedList()
        {
            Start();
            play.Do("frames 60");
            // The downloaded files are deleted. The following Restart downloads nothing, which
            // shows that an unchanged list decides and not what is on disk.
            foreach (string file in Directory.GetFiles(LevelsFolder)) File.Delete(file);

            Restart();
            Assert.Empty(Downloaded());

            // Appending a newline changes Level2's contents, and Level4 is new. Only those two are
            // downloaded, yet LevelFiles lists all four.
            File.AppendAllText(Path.Combine(served, "Level2.xml"), "\n");
            File.Copy(Path.Combine(served, "Level1.xml"), Path.Combine(served, "Level4.xml"));
            Restart();
            Assert.Equal(new[] { "Level2.xml", "Level4.xml" }, Downloaded());
            Assert.Equal(new[] { "Level1.xml", "Level2.xml", "Level3.xml", "Level4.xml" }, Handler.LevelFiles);
        }

        [Fact]
        public void TheUserDataKeepsItsLevelsAddsNewOnesNotCompletedAndDropsRemovedOnes()
        {
            Start();
            play.Do("frames 60");
            // Written after the first update has finished, so the merge on the next Restart starts
            // from this file.
            WriteUserData(Level("Level1.xml", true, 120), Level("Level2.xml", true, 130), Level("Level3.xml"));

            File.Copy(Path.Combine(served, "Level1.xml"), Path.Combine(served, "Level4.xml"));
            Restart();
            Assert.Equal("Level1.xml+ Level2.xml+ Level3.xml- Level4.xml-", Names(ReadUserData()));
            Assert.Equal(120, Handler.UserGameData[0].score);
            // Level1 and Level2 are completed, so the last level is index 2, Level3, the first one
            // not completed.
            Assert.Equal(2, Handler.playerLastLevel);

            // Level2 is dropped on the next start even though it was completed.
            File.Delete(Path.Combine(served, "Level2.xml"));
            Restart();
            Assert.Equal("Level1.xml+ Level3.xml- Level4.xml-", Names(ReadUserData()));
            Assert.Equal("Level1.xml+ Level3.xml- Level4.xml-", Names(Handler.UserGameData));

            // One level goes and another comes in the same update.
            File.Delete(Path.Combine(served, "Level3.xml"));
            File.Copy(Path.Combine(served, "Level1.xml"), Path.Combine(served, "Level5.xml"));
            Restart();
            Assert.Equal("Level1.xml+ Level4.xml- Level5.xml-", Names(ReadUserData()));
        }

        [Fact]
        public void WhenAllLevelsAreDoneTheLastLevelIsMinusOneAndEveryLevelIsPlayable()
        {
            Start();
            // With every level completed, the last level is -1 and no button is locked.
            WriteUserData(Level("Level1.xml", true), Level("Level2.xml", true), Level("Level3.xml", true));
            play.Do("frames 60", "press PlaySingle");

            Assert.Equal(-1, Handler.playerLastLevel);
            Assert.Equal(new[] { true, true, true }, LevelButtons().Select(b => b.interactable));
        }

        // The update server stand-in with its zips changed (broken, or with an extra entry).
        class ZipChanging : UpdateServer
        {
            readonly Func<byte[], byte[]> change;
            public ZipChanging(string folder, Func<byte[], byte[]> change) : base(folder) { this.change = change; }
            protected override byte[] Zip(string[] files) { return change(base.Zip(files)); }
        }
    }
}
