/*
 * Drives the game through the `Play` command runner to check the map flow end to end. Maps are
 * saved from the editor or written straight to disk by `WriteMap`, then paged and picked in the
 * main menu and loaded in the play scenes. The play scenes check play-mode behaviour, pausing and
 * the sample players. The `play` field holds the runner that each test creates and that `Save` and
 * every `Do` call then share. `At` reads the positions that most checks compare.
 */
using System.IO;
using System.Linq;
using SME;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MenuTests
    {
        Play play;

        /// <summary>Writes a map as MapManager.SaveMapToXML does; each piece is "Group_Name x y z".</summary>
        static void WriteMap(string name, params string[] pieces)
        {
            // `File.WriteAllText` throws `DirectoryNotFoundException` when the folder is missing,
            // so the Maps folder is created first; if it already exists, the call does nothing.
            Directory.CreateDirectory(Application.dataPath + "/Resources/Maps");
            // Each piece is split on spaces: part 0 becomes the prefab name and parts 1 to 3 the
            // position. A piece with fewer than four parts throws `IndexOutOfRangeException`, and
            // every rotation is written as zero.
            string prefabs = string.Concat(pieces.Select(p => p.Split(' ')).Select(p =>
                "<Prefab><Name>" + p[0] + "</Name><Pos><X>" + p[1] + "</X><Y>" + p[2] + "</Y><Z>" + p[3] + "</Z></Pos><Rot><X>0</X><Y>0</Y><Z>0</Z></Rot></Prefab>"));
            // The file is named after the map, so writing the same name again replaces the earlier
            // map. Size and preview are fixed at 10×10 and 512×512 whatever the pieces.
            File.WriteAllText(Application.dataPath + "/Resources/Maps/" + name + ".xml",
                "<Map><MapInfo><MapName>" + name + "</MapName><Size><Width>10</Width><Height>10</Height></Size><PreviewImage><Width>512</Width><Height>512</Height></PreviewImage></MapInfo>"
                + "<GameObjects>" + prefabs + "</GameObjects></Map>");
        }

        void Save(string name)
        {
            // The name, author and description are set before `SaveMap` runs, so the saved file
            // carries them. Every call goes through the shared `play` field, so a test must create
            // it first.
            play.Do("key Escape", "call MapEditorUIManager.SaveMapPanel", "call MapEditorUIManager.SetMapPreviewImage", "key Space",
                "set MapName " + name, "set MapAuthor Me", "set MapDescription Test", "call MapEditorUIManager.SaveMap");
        }

        /// <summary>
        /// `GameObject.Find` returns null when nothing active has that name, so a missing piece
        /// fails here with a `NullReferenceException`, not an assertion message.
        /// </summary>
        Vector3 At(string name) { return GameObject.Find(name).transform.position; }

        [Fact]
        public void TheMenuPagesTheEditorsMapsAndLeadsToPlayAndBackToTheEditor()
        {
            play = new Play("SME_MapEditor");
            // Builds a 10×8 map, picks the Long piece and clicks once, which places one Long
            // block; that block is checked again after the map is played.
            play.Do("call MapEditorUIManager.NewMapPanel", "set WidthSlider 10", "set HeightSlider 8", "call MapEditorUIManager.CreateNewMap", "press Long", "mouse 1000 560", "click");
            Save("Beta");
            // The second map keeps the sliders' current values and has no pieces, so only Beta
            // contains a block.
            play.Do("call MapEditorUIManager.NewMapPanel", "call MapEditorUIManager.CreateNewMap");
            Save("Alpha");
            play.Do("key Escape", "press MainMenu");
            Assert.Equal("SME_MainMenu", Host.ActiveScene);

            play.Do("press MapSelector");
            // Alpha shows first although Beta was saved first, so the pager does not follow save
            // order.
            Assert.Equal("Alpha", play.Do("print MapText.text"));
            play.Do("press NextMap", "press CancelMapSelector");
            Assert.Equal("True", play.Do("print MainMenuPanel.activeSelf"));
            Assert.Equal("False", play.Do("print MapSelectionMenu.activeSelf"));

            play.Do("press MapSelector", "press NextMap", "press PlayMap");
            Assert.Equal("SME_PlayScene", Host.ActiveScene);
            Assert.Equal("Beta", PlayerPrefs.GetString("SME_MapName"));
            // The Long block placed by the click in Beta's editor session is restored at its saved
            // position, so the map picked by the pager is the one loaded.
            Assert.Equal(new Vector3(1f, 0.5f, 0.5f), At("Blocks_Long"));

            play.Do("key Escape", "press MainMenu", "press MapEditor");
            Assert.Equal("SME_MapEditor", Host.ActiveScene);
        }

        [Fact]
        public void ThePlaySceneLoadsTheStoredMapInPlayModeWherePiecesReactAndEscapePauses()
        {
            play = new Play("SME_MainMenu");
            WriteMap("Props", "Blocks_Lamp -2.5 0.5 0.5", "Blocks_Marker 0.5 0.5 0.5", "Blocks_Zone 2.5 0.5 0.5", "Blocks_Fence 3.5 0.5 0.5");
            play.Do("press MapSelector", "press PlayMap");

            Assert.True(SnappyMapEditor.Instance.IsInPlayMode());
            Assert.Equal("False", play.Do("print LoadingScreen.activeSelf"));
            Assert.Equal(4, SnappyMapEditor.Instance.mapManager.GetMapRoot().transform.childCount);
            Assert.True(GameObject.Find("Light").activeSelf);
            Assert.Null(GameObject.Find("EditIcon"));
            Transform sign = GameObject.Find("Sign").transform;
            // The sign's forward lines up with the direction from the camera to the sign. After
            // the camera moves, the same check against `Vector3.forward` shows the sign turns to
            // follow it.
            Play.Near((sign.position - Camera.main.transform.position).normalized, sign.forward);
            play.Do("move \"Main Camera\" 0.5 1.5 -10");
            Play.Near(Vector3.forward, sign.forward);
            // Of the four pieces, Zone must have a child named Cube in play mode while Fence has
            // no children at all.
            Assert.Equal("Cube", GameObject.Find("Blocks_Zone").transform.GetChild(0).name);
            Assert.Equal(0, GameObject.Find("Blocks_Fence").transform.childCount);

            // Escape toggles the pause panel open and shut, and Resume closes it as well.
            play.Do("key Escape");
            Assert.Equal("True", play.Do("print PausePanel.activeSelf"));
            play.Do("key Escape");
            Assert.Equal("False", play.Do("print PausePanel.activeSelf"));
            play.Do("key Escape", "press Resume");
            Assert.Equal("False", play.Do("print PausePanel.activeSelf"));
        }

        [Fact]
        public void SamplePlayersStepAndRunOnAPlayedMap()
        {
            play = new Play("SME_MainMenu2D");
            // The Wall sits one tile right of Player at (1.5, 0.5), so rightward steps from the
            // start are blocked.
            WriteMap("Walk", "Tiles_Player 0.5 0.5 0", "Tiles_Wall 1.5 0.5 0", "Tiles_Hero -2.5 3.5 0");
            play.Do("press MapSelector", "press PlayMap");
            Assert.Equal("SME_PlayScene2D", Host.ActiveScene);
            Assert.True(GameObject.Find("PlayerCamera").activeSelf);

            // D and RightArrow both push into the Wall, so Player stays at (0.5, 0.5).
            play.Do("key D", "key RightArrow");
            Assert.Equal(new Vector3(0.5f, 0.5f, 0f), At("Tiles_Player"));
            // Trace: W goes to (0.5, 1.5). RightArrow is now clear of the Wall and goes to (1.5,
            // 1.5), UpArrow to (1.5, 2.5), and A back to (0.5, 2.5), one tile per key.
            play.Do("key W", "key RightArrow", "key UpArrow", "key A");
            Assert.Equal(new Vector3(0.5f, 2.5f, 0f), At("Tiles_Player"));

            float x = At("Tiles_Hero").x;
            // Holding the axis for nine frames moves Hero 2 units. With LeftControl held the same
            // nine frames give 2.72, so running covers 1.36 times the walking distance.
            play.Do("axis Horizontal 1", "frames 9", "axis Horizontal 0");
            Assert.Equal(x + 2f, At("Tiles_Hero").x, 3);
            play.Do("hold LeftControl", "axis Horizontal 1", "frames 9", "axis Horizontal 0", "release LeftControl");
            Assert.Equal(x + 2.72f, At("Tiles_Hero").x, 3);
            play.Do("key Space");
            Assert.True(At("Tiles_Hero").y > 3.5f);

            play.Do("key Escape", "press MainMenu");
            Assert.Equal("SME_MainMenu2D", Host.ActiveScene);
        }

        [Fact]
        public void SamplePlayersKeepStillOutsidePlayModeAndThePlayerCameraIsOffInTheEditor()
        {
            play = new Play("SME_MainMenu2D");
            WriteMap("Walk", "Tiles_Player 0.5 0.5 0", "Tiles_Hero -2.5 3.5 0");
            play.Do("press MapSelector", "press PlayMap", "call SnappyMapEditor.SwitchToEditMode");

            // The same inputs that moved both players in play mode are sent here, and neither
            // position changes while editing.
            play.Do("key W", "axis Horizontal 1", "frames 9", "axis Horizontal 0", "key Space");
            Assert.Equal(new Vector3(0.5f, 0.5f, 0f), At("Tiles_Player"));
            Assert.Equal(new Vector3(-2.5f, 3.5f, 0f), At("Tiles_Hero"));
            // The jump pressed while editing is kept for the first step in play mode.
            play.Do("call SnappyMapEditor.SwitchToPlayMode");
            Assert.True(At("Tiles_Hero").y > 3.5f);

            // Reloading the menu scene and opening the editor gives a fresh editor map. There, a
            // `Player2DExample` must exist with its PlayerCamera child switched off.
            play.Do("scene SME_MainMenu2D", "press MapEditor", "call MapEditorUIManager2D.CreateNewMap", "press Player");
            Assert.Equal("SME_MapEditor2D", Host.ActiveScene);
            Assert.False(Object.FindObjectOfType<Player2DExample>().transform.Find("PlayerCamera").gameObject.activeSelf);
        }

        [Theory]
        [InlineData("SME_MainMenu")]
        [InlineData("SME_MainMenu2D")]
        public void TheMapPagerWrapsAroundBothWays(string scene)
        {
            play = new Play(scene);
            // Three empty maps A, B and C are written. The checks below rely on the pager listing
            // them in that order.
            foreach (string name in new[] { "A", "B", "C" }) WriteMap(name);
            // Previous from the first map wraps to the last, so the label shows C.
            play.Do("press MapSelector", "press PreviousMap");
            Assert.Equal("C", play.Do("print MapText.text"));
            play.Do("press NextMap");
            Assert.Equal("A", play.Do("print MapText.text"));
            // Three Next presses from A go B, C and back to A.
            play.Do("press NextMap", "press NextMap", "press NextMap");
            Assert.Equal("A", play.Do("print MapText.text"));
        }

        [Theory]
        [InlineData("SME_MainMenu")]
        [InlineData("SME_MainMenu2D")]
        public void WithNoMapsThePagerAndPlayDoNothing(string scene)
        {
            play = new Play(scene);
            // Substring(4) drops the "SME_" prefix, so the `NextMap` call targets MainMenu or
            // MainMenu2D. It runs before the selector is ever opened, and like every press here it
            // must not fail when no maps exist.
            play.Do("call " + scene.Substring(4) + ".NextMap", "press MapSelector", "press NextMap", "press PreviousMap", "press PlayMap");
            Assert.Equal("", play.Do("print MapText.text"));
            Assert.False(PlayerPrefs.HasKey("SME_MapName"));
            Assert.Equal(scene, Host.ActiveScene);
        }

        [Fact]
        public void WithoutAStoredNameNothingLoadsAndAFailedLoadStillHidesTheLoadingScreen()
        {
            // No SME_MapName key is stored yet, so the play scene keeps its loading screen up and
            // creates no MapRoot.
            play = new Play("SME_PlayScene");
            Assert.Equal("True", play.Do("print LoadingScreen.activeSelf"));
            Assert.Null(GameObject.Find("MapRoot"));

            // The stored name has no map file. The reload still ends with the loading screen
            // hidden, so a failed load does not leave it showing.
            PlayerPrefs.SetString("SME_MapName", "Nowhere");
            play.Do("scene SME_PlayScene");
            Assert.Equal("False", play.Do("print LoadingScreen.activeSelf"));
        }
    }
}
