/*
 * Drives single-player play end to end through text commands, much as a user would. Each test gets
 * a new game that fetches the example levels from the update server and enters a level through the
 * menu. It then runs frames, moves characters, presses buttons, and sets or calls handler members
 * directly. Checks read scene objects, printed member values, the log text and the saved user
 * data. Alone writes saved level data first when a test needs earlier levels completed or a prior
 * best score.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Single player in the game's scene, with the levels of example/levels served by the update server stand-in.
    public class SinglePlayerTests : GameTest
    {
        /// <summary>
        /// Setting a gate flag directly skips walking a character to it; the tests expect a level
        /// to finish once both flags are true.
        /// </summary>
        const string OpenRedGate = "set MultiplayerHandler:MultiplayerHandler.RedGateOpened true";
        const string OpenBlueGate = "set MultiplayerHandler:MultiplayerHandler.BlueGateOpened true";

        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts from its own server and
        /// game.
        /// </summary>
        public SinglePlayerTests()
        {
            server = new UpdateServer(Levels);
            StartGame();
        }

        // The update runs, then PlaySingle and the level's button; the levels before it, and those
        // given best scores, are saved as completed.
        void Alone(int level, params int[] savedScores)
        {
            // Alone(3) gives max(2, 0) = 2, saving Level1 and Level2 as completed; Alone(1, 250)
            // gives 1, saving Level1 with score 250; Alone(1) gives 0 and writes nothing.
            int completed = Math.Max(level - 1, savedScores.Length);
            if (completed > 0)
            {
                // Only three level entries are written, so scores past the third are dropped and
                // levels without a given score save 0.
                WriteUserData(new[] { "Level1.xml", "Level2.xml", "Level3.xml" }
                    .Select((n, i) => new LevelData { levelName = n, isCompleted = i < completed, score = i < savedScores.Length ? savedScores[i] : 0 }).ToArray());
            }
            // The 60 frames let the update finish before the menu is used; the level button is
            // pressed by its number.
            play.Do("frames 60", "press PlaySingle", "press " + level);
        }

        /// <summary>
        /// Values come back as printed text, so checks compare strings such as "True" or "100".
        /// </summary>
        string Print(string path) { return play.Do("print " + path); }

        /// <summary>
        /// Searches the whole log text, so a message logged at any earlier point counts.
        /// </summary>
        bool Logged(string text) { return log.ToString().Contains(text); }

        /// <summary>
        /// GameObject.Find returns null for a missing name, so At then throws rather than returning
        /// a position.
        /// </summary>
        static Vector3 At(string name) { return GameObject.Find(name).transform.position; }

        [Fact]
        public void ChoosingALevelAloneLoadsItsMapAndStartsTheCharactersAtItsStarts()
        {
            Alone(1);

            // The map's own start markers are LevelStart0 and LevelStart1; Fireboy takes slot 0
            // and the peer slot 1.
            Assert.Null(GameObject.Find("Levelstart_Fireboy"));
            Assert.Null(GameObject.Find("Levelstart_Watergirl"));
            Play.Near(new Vector3(-1f, 1f, 0f), At("LevelStart0"));
            Play.Near(new Vector3(1f, 1f, 0f), At("LevelStart1"));
            Assert.Equal("False False", Print("MainMenu.activeSelf") + " " + Print("LevelScreen.activeSelf"));
            Assert.Equal("True True True", Print("ArrowGroup.activeSelf") + " " + Print("ButtonGroup.activeSelf") + " " + Print("SwitchCharacter.activeSelf"));
            Assert.Equal("Fireboy(Clone)", Handler.ThisPlayer.name);
            Play.Near(At("LevelStart0"), Handler.ThisPlayer.transform.position);
            Play.Near(At("LevelStart1"), Handler.Peer.transform.position);
            Assert.Equal("100", Print("ScoreLabel:Text.text"));
        }

        [Fact]
        public void SwitchCharacterPlaysTheOtherCharacterWhereThePeerStood()
        {
            Alone(1);
            // Fireboy is first moved to (0, 1); after the switch Watergirl stands where the peer
            // was, (1, 1), and the peer takes Fireboy's spot.
            play.Do("move Fireboy(Clone) 0 1", "press SwitchCharacter");

            Assert.Equal("Watergirl(Clone) FireboyPeer(Clone)", Handler.ThisPlayer.name + " " + Handler.Peer.name);
            Play.Near(new Vector3(1f, 1f, 0f), Handler.ThisPlayer.transform.position);
            Play.Near(new Vector3(0f, 1f, 0f), Handler.Peer.transform.position);
            Assert.Equal("SwitchWatergirl", Print("SwitchCharacter:Image.sprite.name"));

            play.Do("press SwitchCharacter");
            Assert.Equal("Fireboy(Clone)", Handler.ThisPlayer.name);
            Play.Near(new Vector3(0f, 1f, 0f), Handler.ThisPlayer.transform.position);
            Assert.Equal("SwitchFireboy", Print("SwitchCharacter:Image.sprite.name"));
        }

        [Fact]
        public void ALeverHeldDownOpensItsDoorAndReleasedShutsIt()
        {
            Alone(2);
            // Standing at x = 4 holds the lever; 300 frames let the door rise 2 units, from y 1.5
            // to 3.5.
            play.Do("move Fireboy(Clone) 4 1", "frames 300");

            Assert.Equal("Pushed", Print("Lever_Red:Animation.clip.name"));
            Play.Near(new Vector3(6f, 3.5f, 0f), At("Door_Red"));
            Assert.Equal("DoorOpen", Print("Sprite:SpriteRenderer.sprite.name"));

            // Moving to x = -1 releases the lever, and the door falls back.
            play.Do("move Fireboy(Clone) -1 1", "frames 300");
            Assert.Equal("UnPushed", Print("Lever_Red:Animation.clip.name"));
            Play.Near(new Vector3(6f, 1.5f, 0f), At("Door_Red"));
            Assert.Equal("DoorShut", Print("Sprite:SpriteRenderer.sprite.name"));
        }

        [Fact]
        public void BothGatesOpenFinishTheLevelAndAYesLoadsTheNextOne()
        {
            Alone(1);
            play.Do("frames 200", OpenRedGate);
            // One open gate alone leaves the level unfinished.
            Assert.Equal("False", Print("ContinueSplash.activeSelf"));

            play.Do(OpenBlueGate);
            // The level score is the counted-down score plus the hundred a finish adds.
            Assert.Equal("198", Print("LevelScoreLabel:Text.text"));
            Assert.True(Logged("AdMob: interstitial ad requested"));
            Assert.Equal("True", Print("ContinueSplash.activeSelf"));
            // Entry 0 is Level1.xml.
            LevelData saved = ReadUserData()[0];
            Assert.Equal("True 198", saved.isCompleted + " " + saved.score);
            // The success sound comes after a delay, not when the gate opens.
            play.Do("frames 60");
            Assert.True(Logged("PlayOneShot: LevelSuccess"));

            play.Do("press Continue");
            Assert.Equal("True", Print("NextLevelLoading.activeSelf"));
            play.Do("frames 150");
            // currentLevel counts from zero, so 1 is Level2, and its score restarts at 100.
            Assert.Equal("1 100", Print("MultiplayerHandler.currentLevel") + " " + Print("MultiplayerHandler.currentScore"));
            Assert.NotNull(GameObject.Find("Lever_Red"));
            Assert.Equal("False", Print("ContinueSplash.activeSelf"));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void AfterTheLastLevelTheGameCompleteSplashTakesNoVoteAndLeadsToTheMenu()
        {
            Alone(3);
            // On the last level (index 2), even a yes vote leaves currentLevel at 2 and shows no
            // continue splash.
            play.Do(OpenRedGate, OpenBlueGate, "call MultiplayerHandler.PlayerVote True", "frames 200");

            Assert.Equal("True False", Print("GameCompleteSplash.activeSelf") + " " + Print("ContinueSplash.activeSelf"));
            Assert.Equal("2", Print("MultiplayerHandler.currentLevel"));
            Assert.True(ReadUserData()[2].isCompleted);
            Assert.Empty(Host.Exceptions);

            play.Do("press BackToMenu");
            Assert.Equal("True False", Print("MainMenu.activeSelf") + " " + Print("GameCompleteSplash.activeSelf"));
        }

        [Fact]
        public void DyingPlaysTheSoundsAndAYesRestartsTheSameLevel()
        {
            Alone(1);
            play.Do("move Fireboy(Clone) 3 1", "frames 200", "call MultiplayerHandler.IAmDead");

            Assert.True(Logged("PlayOneShot: Dead"));
            Assert.Equal("True", Print("RestartSplash.activeSelf"));
            play.Do("frames 60");
            Assert.True(Logged("PlayOneShot: LevelFailed"));

            play.Do("press Restart");
            Assert.Equal("True", Print("RestartLoading.activeSelf"));
            play.Do("frames 60");
            Assert.Equal("False", Print("RestartSplash.activeSelf"));
            // Splitting on a text with n occurrences yields n + 1 parts, so 2 means the first load
            // plus the restart.
            Assert.Equal(2, log.ToString().Split("Loading map: Level1.xml").Length - 1);
            Assert.Equal("0 100", Print("MultiplayerHandler.currentLevel") + " " + Print("MultiplayerHandler.currentScore"));
            Play.Near(new Vector3(-1f, 1f, 0f), Handler.ThisPlayer.transform.position);
        }

        [Fact]
        public void APauseScreenLeftOpenIsClosedAtStartAndPStopsTime()
        {
            // Checked before any level is chosen.
            Assert.Equal("False", Print("PauseScreen.activeSelf"));
            Alone(1);
            // With timeScale at 0, 500 frames pass without the score falling.
            play.Do("key P", "frames 500");

            Assert.Equal(0f, Time.timeScale);
            Assert.Equal("100", Print("MultiplayerHandler.currentScore"));
        }

        [Fact]
        public void AloneTheScoreFallsByOneEveryTwoSecondsWhileTimeCounts()
        {
            Alone(1);
            // Two seconds take 100 frames here, so the first fall lands on the 100th frame.
            play.Do("frames 98");
            Assert.Equal("100", Print("MultiplayerHandler.currentScore"));
            play.Do("frames 2");
            Assert.Equal("99", Print("MultiplayerHandler.currentScore"));
            // Each fall restarts the count from zero, dropping the frame's remainder: the next takes 101 frames.
            play.Do("frames 100");
            Assert.Equal("99", Print("MultiplayerHandler.currentScore"));
            play.Do("frames 1");
            Assert.Equal("98", Print("MultiplayerHandler.currentScore"));

            // Once time stops counting, the score holds.
            play.Do("call MultiplayerHandler.DontCountTime", "frames 500");
            Assert.Equal("98", Print("MultiplayerHandler.currentScore"));
        }

        [Fact]
        public void FinishingAddsAHundredAndKeepsABetterSavedScore()
        {
            Alone(1, 250);
            play.Do("frames 300", OpenRedGate, OpenBlueGate);

            // 197 is below the saved 250, so neither the file nor the in-memory data take the
            // lower score.
            Assert.Equal("197", Print("LevelScoreLabel:Text.text"));
            Assert.Equal(250, ReadUserData()[0].score);
            Assert.Equal(250, Handler.UserGameData[0].score);
        }

        [Fact]
        public void AloneANoVoteStaysPendingAndTheMenuButtonLeaves()
        {
            Alone(1);
            // Quit is the no vote; alone it leaves the vote pending, neither advancing nor
            // leaving.
            play.Do(OpenRedGate, OpenBlueGate, "press Quit", "frames 200");

            Assert.Equal("True True", Print("ContinueSplash.activeSelf") + " " + Print("MultiplayerHandler.waitingForNextLevel"));
            Assert.Equal("0", Print("MultiplayerHandler.currentLevel"));

            // Leaving for the menu hides the splash and ends the wait.
            play.Do("press BackToMenu");
            Assert.Equal("True False", Print("MainMenu.activeSelf") + " " + Print("ContinueSplash.activeSelf"));
            Assert.Equal("False", Print("MultiplayerHandler.waitingForNextLevel"));
        }

        [Fact]
        public void ALeverOpensOnlyTheDoorsOfItsColour()
        {
            Alone(3);
            // On Level3 the red lever raises Door_Red and leaves Door_Blue shut at y 1.5.
            play.Do("move Fireboy(Clone) 4 1", "frames 300");
            Play.Near(new Vector3(6f, 3.5f, 0f), At("Door_Red"));
            Play.Near(new Vector3(7f, 1.5f, 0f), At("Door_Blue"));

            // Moving to x = -4 releases the red lever, so Door_Red falls, and raises Door_Blue
            // alone.
            play.Do("move Fireboy(Clone) -4 1", "frames 300");
            Play.Near(new Vector3(6f, 1.5f, 0f), At("Door_Red"));
            Play.Near(new Vector3(7f, 3.5f, 0f), At("Door_Blue"));
        }
    }
}
