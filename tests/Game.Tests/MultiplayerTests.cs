/*
 * Plays the online mode against a second player driven by 'peer' commands, checking rooms,
 * character choice, readiness, message handling and the finish and failure votes. `Start` brings
 * the game to the online level screen. `Started` then loads a level with Ann joined and both sides
 * ready. `SentData` decodes what this side sent so position updates can be checked. The last two
 * tests check the byte format of `PeerMessage` directly, and that malformed messages are rejected.
 */
using System;
using System.Linq;
using MoreMountains.CorgiEngine;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The game online, the second player played through the Photon stand-in ('peer' commands).
    public class MultiplayerTests : GameTest
    {
        public MultiplayerTests()
        {
            // xUnit builds a new instance for each test, so every test gets its own `UpdateServer`
            // over the same levels.
            server = new UpdateServer(Levels);
        }

        // The game updated, on the online level screen.
        void Start()
        {
            StartGame();
            play.Do("frames 60", "press Play");
        }

        // Level LEVEL (0-based) started with Ann, who joined this side's room.
        void Started(int level = 0)
        {
            Start();
            // Ann joins and sends Ready, and reading "peer sent" ends the setup. The level has
            // then started with this side as master.
            play.Do("call MultiplayerHandler.PlayLevel " + level, "peer join Ann", "peer send level Ready", "peer sent");
        }

        string Print(string path) { return play.Do("print " + path); }

        static PeerMessage[] SentData()
        {
            // Only Data messages are kept, so the count and timing checks see position updates and
            // not the level or action traffic.
            return PhotonHost.SentEvents.Select(e => PeerMessage.Deserialize((byte[])e.Content)).Where(m => m.messageType == PeerMessageType.Data).ToArray();
        }

        [Fact]
        public void WithNoRoomOpenALevelCreatesOneForItSearchesAndLoadsTheLevelWhenASecondPlayerJoins()
        {
            Start();
            // Button 1 picks level 0: the room Ann joins carries the lobby property l=0.
            play.Do("press 1", "frames 10");

            Assert.Equal("True", Print("SearchingPeerScreen.activeSelf"));
            Assert.Equal(PhotonNetwork.player.ID, PhotonNetwork.room.masterClientId);
            // This side created the room and is master, so once Ann fills it to 2/2 it sends
            // Determine 0 and loads the level.
            Assert.Equal("Ann joined Room: '" + PhotonNetwork.room.name + "' 2/2, lobby properties: l=0", play.Do("peer join Ann"));
            Assert.Equal("False", Print("SearchingPeerScreen.activeSelf"));
            Assert.NotNull(GameObject.Find("Gate_Red"));
            Assert.Equal("level Determine 0", play.Do("peer sent"));
        }

        [Fact]
        public void ALevelJoinsAnOpenRoomOfThatLevelOnlyAndARefusedJoinShowsTheError()
        {
            Start();
            // Bob's room is for level 1 and Cy's for level 0. Button 1 joins Cy's room only, so Cy
            // is master and is listed first.
            play.Do("peer open Bob 1", "peer open Cy 0", "press 1", "frames 2");

            Assert.Equal(new[] { "Cy", PhotonNetwork.playerName }, PhotonNetwork.playerList.Select(p => p.name));
            Assert.NotEqual(PhotonNetwork.player.ID, PhotonNetwork.room.masterClientId);
            Assert.NotNull(GameObject.Find("Gate_Red"));

            // The network state is reset and the server made unreachable. The same press then
            // raises one error alert and leaves no room or searching screen behind.
            PhotonHost.Reset();
            PhotonHost.ServerReachable = false;
            Start();
            play.Do("press 1");
            Assert.Equal(1, Count("[Alert] Error: There was an error while connecting to the main server."));
            Assert.Null(PhotonNetwork.room);
            Assert.Equal("False", Print("SearchingPeerScreen.activeSelf"));
        }

        [Fact]
        public void TheMasterTakesCharacterZeroAndTheLevelStartsWhenBothAreReady()
        {
            Start();
            // The master sends Determine 0 on joining but waits for the peer's Ready. Until then
            // the level has not started and the loading indicator stays on.
            play.Do("press 1", "peer join Ann", "frames 30");
            Assert.Equal("level Determine 0", play.Do("peer sent"));
            Assert.False(Handler.hasLevelStarted);
            Assert.Equal("True", Print("LoadingPeerDataIndicator.activeSelf"));

            play.Do("peer send level Ready");
            // Answering the peer's Ready with Ready 0 starts the level. The master plays Fireboy,
            // so character zero is Fireboy and the peer gets the other character.
            Assert.Equal("level Ready 0", play.Do("peer sent"));
            Assert.True(Handler.hasLevelStarted);
            Assert.Equal("Ann", Print("PeerNameLabel.text"));
            Assert.Equal("False", Print("LoadingScreen.activeSelf"));
            Assert.Equal("Fireboy(Clone)", Handler.ThisPlayer.name);
            Assert.Equal("WatergirlPeer(Clone)", Handler.Peer.name);
            play.Do("frames 50");
            // The checks at 50 and at 101 frames bracket one step of the countdown, so the label
            // falls from 99 to 98 between them.
            Assert.Equal("99", Print("ScoreLabel.text"));
            play.Do("frames 51");
            Assert.Equal("98", Print("ScoreLabel.text"));
        }

        [Theory]
        [InlineData(0, "Watergirl(Clone)")]
        [InlineData(1, "Fireboy(Clone)")]
        public void TheOtherSideTakesTheOtherCharacterThanTheMastersDetermine(int masters, string mine)
        {
            Start();
            play.Do("peer open Bob 0", "press 1", "frames 2", "peer send level Determine " + masters);

            Assert.Equal(mine, Handler.ThisPlayer.name);
            Assert.Equal("level Ready 0", play.Do("peer sent"));
            Assert.Equal("True", Print("WaitingForSyncIndicator.activeSelf"));
            play.Do("peer send level Ready");
            Assert.True(Handler.hasLevelStarted);
        }

        [Fact]
        public void ThePositionGoesOutEveryThirdTickAndThePeersMessagesActOnThisSide()
        {
            Started(2);
            play.Do("move Fireboy(Clone) 0 3", "frames 30");
            PeerMessage[] sent = SentData();
            // Thirty frames yield ten Data messages, one per three frames. Their times are 0.06
            // apart, so each frame advances 0.02.
            Assert.Equal(10, sent.Length);
            Assert.All(sent.Zip(sent.Skip(1)), p => Assert.Equal(0.06f, p.Second.Time - p.First.Time, 4));
            Assert.Equal(new Vector3(0f, 3f, 0f), sent.Last().peerPosition);

            // The data command's values are x, y, time and scale x (see
            // `DataOlderThanTheLastAppliedIsDropped`). The peer moves to (5, 2) and faces left
            // with scale x −1.
            play.Do("peer send data 5 2 100 -1", "peer send object Lever_Blue 8 5", "peer send action ActivateObjectsWithColor Red", "peer send action GateOpened Blue");
            Play.Near(new Vector3(5f, 2f, 0f), Handler.Peer.transform.position);
            Assert.Equal(-1f, Handler.Peer.transform.localScale.x);
            Assert.Equal("(8.0, 5.0, 0.0)", Print("Lever_Blue.transform.position"));
            Assert.Equal("True", Print("Door_Red.isActivated"));
            Assert.Equal("Pushed", Print("Lever_Red.clip.name"));
            Assert.True(Handler.BlueGateOpened);

            play.Do("peer send action DeactivateObjectsWithColor Red", "peer send action GateClosed Blue");
            Assert.Equal("False", Print("Door_Red.isActivated"));
            Assert.False(Handler.BlueGateOpened);

            // The diamond is created by hand, so the collected action has an object to destroy.
            // PlayerChange 0 then swaps the peer to the Fireboy peer.
            new GameObject("Diamond_1");
            play.Do("peer send action CollectedDiamond Diamond_1", "peer send level PlayerChange 0");
            Assert.Null(GameObject.Find("Diamond_1"));
            Assert.Equal("FireboyPeer(Clone)", Handler.Peer.name);
        }

        [Fact]
        public void DataOlderThanTheLastAppliedIsDropped()
        {
            Started();
            // The second update's time is 9, older than the 10 already applied, so it is dropped
            // and the peer stays at (5, 2). Time 11 is newer and is applied.
            play.Do("peer send data 5 2 10", "peer send data 6 3 9");
            Play.Near(new Vector3(5f, 2f, 0f), Handler.Peer.transform.position);
            play.Do("peer send data 7 3 11");
            Play.Near(new Vector3(7f, 3f, 0f), Handler.Peer.transform.position);
        }

        [Fact]
        public void FinishingWaitsForThePeerBothNamesShowAndTwoYesVotesGoOn()
        {
            Started();
            // Opening both gates makes this side send LevelFinished as its latest message. The
            // continue splash still waits for the peer's own LevelFinished.
            play.Do("peer send action GateOpened Red", "peer send action GateOpened Blue");
            Assert.Equal("level LevelFinished 0", play.Do("peer sent").Split('\n').Last());
            Assert.Equal("False", Print("ContinueSplash.activeSelf"));

            play.Do("peer send level LevelFinished");
            Assert.Equal("True", Print("ContinueSplash.activeSelf"));
            Assert.Equal(PhotonNetwork.playerName, Print("PlayerNameLabel.text"));
            Assert.Equal("Ann", Print("PeerNameLabel.text"));
            play.Do("press Continue");
            Assert.Equal("True", Print("PlayerOk.activeSelf"));
            Assert.Equal("False", Print("PeerOk.activeSelf"));
            // Result 1 counts as the peer's yes vote. After both yes votes and 160 frames, level 1
            // is loaded and a new Determine 0 is sent.
            play.Do("peer send level Result 1");
            Assert.Equal("True", Print("PeerOk.activeSelf"));

            play.Do("frames 160");
            Assert.Equal(1, Handler.currentLevel);
            Assert.NotNull(GameObject.Find("Lever_Red"));
            Assert.Contains("level Determine 0", play.Do("peer sent"));
        }

        [Fact]
        public void ThePeersDeathFailsTheLevelAndANoVoteReturnsToTheMainMenu()
        {
            Started();
            // The peer's death alone opens the restart splash on this side.
            play.Do("peer send level PlayerDead");
            Assert.Equal("True", Print("RestartSplash.activeSelf"));
            Assert.Equal("Ann", Print("PeerNameLabel.text"));

            // A Result 0 vote from the peer is shown as a refusal. Pressing Restart then returns
            // to the main menu and leaves the room.
            play.Do("peer send level Result 0");
            Assert.Equal("True", Print("PeerRestartNotOk.activeSelf"));
            play.Do("press Restart");
            Assert.Equal("True", Print("MainMenu.activeSelf"));
            Assert.Equal("False", Print("RestartSplash.activeSelf"));
            Assert.Null(PhotonNetwork.room);
        }

        [Theory]
        [InlineData("peer leave")]
        [InlineData("peer send level Disconnected")]
        public void ThePeerLeavingShowsConnectionLostAndReturnsToTheMainMenuWithANewHelper(string leaving)
        {
            Started();
            // The log count is taken before the peer leaves, so exactly one new helper activation
            // can be checked afterwards.
            int helpers = Count("Activating PlayGamesPlatform.");
            play.Do(leaving);

            // Either way the peer goes, one alert is shown, the room is left and the level is
            // stopped. The connection to the server stays up.
            Assert.Equal(1, Count("[Alert] Connection Lost: Other player has disconnected."));
            Assert.Equal("True", Print("MainMenu.activeSelf"));
            Assert.False(Handler.hasLevelStarted);
            Assert.Null(PhotonNetwork.room);
            Assert.True(PhotonNetwork.connected);
            Assert.Equal(helpers + 1, Count("Activating PlayGamesPlatform."));
        }

        [Fact]
        public void LosingFocusOnlineDisconnectsAndRegainingItReconnects()
        {
            Start();
            // Losing focus drops the connection. Regaining it reconnects, so a level press can
            // search for a peer again.
            play.Do("app blur");
            Assert.False(PhotonNetwork.connected);
            play.Do("app focus", "press 1");
            Assert.True(PhotonNetwork.connected);
            Assert.Equal("True", Print("SearchingPeerScreen.activeSelf"));
        }

        [Fact]
        public void EachMessageTypeSerializesToItsBytesAndRoundTrips()
        {
            PeerMessage data = new PeerMessage(PeerMessageType.Data) { peerPosition = new Vector3(1.5f, -2f, 0f), peerSpeed = new Vector2(0.5f, 0f), peerScaleX = -1f, isPeerGrounded = true, Time = 2.5f };
            PeerMessage moved = new PeerMessage(PeerMessageType.Object) { objectMessage = new MovingObjectMessage("Box", new Vector3(1.5f, -2f, 0f)) };
            PeerMessage action = new PeerMessage(PeerMessageType.Action) { actionMessage = new ActionMessage(ActionMessageType.GateOpened, "Red") };
            PeerMessage level = new PeerMessage(PeerMessageType.Level) { levelMessage = new LevelMessage(LevelMessageType.Determine, 1) };

            // The expected bytes are fixed, so any change to field order, width or byte order in
            // `Serialize` breaks these checks. The round trips below then confirm `Deserialize`
            // reads back what `Serialize` wrote.
            Assert.Equal("01" + "0000C03F" + "000000C0" + "0000003F" + "00000000" + "000080BF" + "01" + "00002040", Convert.ToHexString(data.Serialize()));
            Assert.Equal("02" + "03" + "0000C03F" + "000000C0" + "426F78", Convert.ToHexString(moved.Serialize()));
            Assert.Equal("03" + "03" + "03" + "526564", Convert.ToHexString(action.Serialize()));
            Assert.Equal("040201", Convert.ToHexString(level.Serialize()));

            PeerMessage d = PeerMessage.Deserialize(data.Serialize());
            Assert.True(d.isValid);
            Assert.Equal((data.peerPosition, data.peerSpeed, data.peerScaleX, data.isPeerGrounded, data.Time), (d.peerPosition, d.peerSpeed, d.peerScaleX, d.isPeerGrounded, d.Time));
            PeerMessage o = PeerMessage.Deserialize(moved.Serialize());
            Assert.Equal((PeerMessageType.Object, "Box", moved.objectMessage.Position), (o.messageType, o.objectMessage.Name, o.objectMessage.Position));
            PeerMessage a = PeerMessage.Deserialize(action.Serialize());
            Assert.Equal((PeerMessageType.Action, ActionMessageType.GateOpened, "Red"), (a.messageType, a.actionMessage.messagetype, a.actionMessage.message));
            PeerMessage l = PeerMessage.Deserialize(level.Serialize());
            Assert.Equal((PeerMessageType.Level, LevelMessageType.Determine, (byte)1), (l.messageType, l.levelMessage.messagetype, l.levelMessage.message));
            Assert.True(o.isValid && a.isValid && l.isValid);
        }

        [Fact]
        public void AMessageOfTheWrongLengthIsNotValidAndIsIgnored()
        {
            // The valid Data message above is 26 bytes long, and the first two inputs are 25 and
            // 27 bytes. The valid Level message is 3 bytes, and the last two are 2 and 4. Lengths
            // on either side of the right one must be rejected.
            foreach (string hex in new[] { "01" + new string('0', 48), "01" + new string('0', 52), "020000000000000000", "0300", "0403", "04030000" })
                Assert.False(PeerMessage.Deserialize(Convert.FromHexString(hex)).isValid, hex);

            Start();
            // The 4-byte level message is invalid and is ignored. The level does not start, and
            // the only message sent remains Determine 0.
            play.Do("press 1", "peer join Ann", "peer send raw 04030000");
            Assert.False(Handler.hasLevelStarted);
            Assert.Equal("level Determine 0", play.Do("peer sent"));
        }
    }
}
