/*
 * Drives the 3D map editor scene through Play commands and checks panels, grid sizing, snapping on
 * turned sizes, placing, editing, deleting, validity and camera focus. It also calls the map
 * manager and prefab helpers directly to cover map files that are broken, that skip, or that read
 * under another locale. Tests that read map files write them with WriteMap into the editor's maps
 * folder before asking the map manager for them.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using SME;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class MapEditorTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets a freshly loaded editor
        /// scene.
        /// </summary>
        readonly Play play = new Play("SME_MapEditor");
        SimpleObjectPlacementController Simple { get { return SnappyMapEditor.Instance.simpleObjectPlacementController; } }
        GameObject Current { get { return Simple.GetCurrentObject(); } }
        Transform MapRoot { get { return SnappyMapEditor.Instance.mapManager.GetMapRoot().transform; } }

        void NewMap(int width, int height)
        {
            play.Do("call MapEditorUIManager.NewMapPanel", "set WidthSlider " + width, "set HeightSlider " + height, "call MapEditorUIManager.CreateNewMap");
        }

        /// <summary>A 4 by 4 map file with the given objects in the editor's maps folder; returns the folder.</summary>
        static string WriteMap(string name, string objects)
        {
            // The file is a 4 by 4 map with an 8 by 8 preview. The objects text goes in as raw
            // XML, so tests can insert broken entries.
            string dir = Application.dataPath + "/Resources/Maps";
            Directory.CreateDirectory(dir);
            File.WriteAllText(dir + "/" + name + ".xml", "<Map><MapInfo><MapName>" + name + "</MapName><Size><Width>4</Width><Height>4</Height></Size>"
                + "<PreviewImage><Width>8</Width><Height>8</Height></PreviewImage></MapInfo><GameObjects>" + objects + "</GameObjects></Map>");
            return dir;
        }

        void Save(string name)
        {
            // Escape first drops any piece being held, then the preview and every field are set
            // before SaveMap.
            play.Do("key Escape", "call MapEditorUIManager.SetMapPreviewImage", "key Space",
                "set MapName " + name, "set MapAuthor Me", "set MapDescription Test", "call MapEditorUIManager.SaveMap");
        }

        [Fact]
        public void FirstFrameLeavesOnlyTheSettingsPanelOpen()
        {
            // After the first frame only the settings panel is open, and every panel listed below
            // is closed.
            Assert.Equal("True", play.Do("print MapEditorUIManager.settingsPanel.activeSelf"));
            foreach (string panel in new[] { "newMapPanel", "saveMapPanel", "prefabGroupsPanel", "mapPreviewImagePanel", "settingsButton", "objectsPanel" })
                Assert.Equal("False", play.Do("print MapEditorUIManager." + panel + ".activeSelf"));
        }

        [Fact]
        public void NewMapSizesTheGridFromTheTypedSizesAndOpensTheEditingPanels()
        {
            // A typed width of 900 is clamped to the slider's 500 when the field loses focus. The
            // height reaches its slider without a blur.
            play.Do("call MapEditorUIManager.NewMapPanel", "focus WidthValue", "set WidthValue 900", "blur WidthValue", "focus HeightValue", "set HeightValue 6");
            Assert.Equal("500", play.Do("print WidthSlider.value"));
            Assert.Equal("6", play.Do("print HeightSlider.value"));

            play.Do("call MapEditorUIManager.CreateNewMap");

            Assert.Equal(new Vector2(500, 6), Grid.Instance.GetGridSize());
            Assert.True(Grid.Instance.GetComponent<BoxCollider>().enabled);
            Assert.Equal("True", play.Do("print MapEditorUIManager.objectsPanel.activeSelf"));
            Assert.Equal("True", play.Do("print MapEditorUIManager.optionsPanelSimple.activeSelf"));
            Assert.Equal("False", play.Do("print MapEditorUIManager.newMapPanel.activeSelf"));
        }

        [Fact]
        public void AChosenPieceFollowsTheMouseSnappedAndAClickPlacesIt()
        {
            NewMap(10, 8);
            // The object list shows seven pieces.
            Assert.Equal("7", play.Do("print ObjectsPanel:ObjectList.content.childCount"));

            play.Do("press Long", "mouse 1000 560");
            // The 2 by 1 by 1 Long centres on a whole x and on half cells in y and z.
            Assert.Equal(new Vector3(1f, 0.5f, 0.5f), Current.transform.position);
            play.Do("click");
            Assert.Equal("Blocks_Long", MapRoot.GetChild(0).name);
            Assert.Equal(new Vector3(1f, 0.5f, 0.5f), MapRoot.GetChild(0).position);

            // The next copy comes at once; turned by its snap angle it lands on the other cells.
            play.Do("key E", "mouse 1100 560");
            // Turned 90 degrees about y it measures 1 by 1 by 2, so x lands on 2.5 and z on 0.
            // Over the placed Long it stacks on top at y 1.5.
            Assert.Equal(90f, Current.transform.eulerAngles.y, 3);
            Assert.Equal(new Vector3(2.5f, 0.5f, 0f), Current.transform.position);
            play.Do("mouse 1000 560");
            Assert.Equal(1.5f, Current.transform.position.y);
        }

        [Fact]
        public void EditPicksAPieceUpAgainAndDeleteRemovesIt()
        {
            NewMap(10, 8);
            play.Do("press Long", "mouse 1000 560", "click", "press Tall", "mouse 700 400", "click", "key Alpha2", "mouse 1000 560");
            Assert.Equal(new Vector3(1f, 0.5f, 0.5f), GameObject.Find("Highlight Object").transform.position);

            play.Do("click");
            Assert.Equal(SimpleObjectPlacementController.State.placing, Simple.GetState());
            Assert.Equal(1, MapRoot.Cast<Transform>().Count(t => t.gameObject.activeSelf));
            // Leaving Edit before placing again puts the piece back.
            play.Do("key Alpha1", "frames 1");
            Assert.Equal(2, MapRoot.Cast<Transform>().Count(t => t.gameObject.activeSelf));
            Assert.Equal(new Vector3(1f, 0.5f, 0.5f), MapRoot.GetChild(0).position);

            // The Long is picked up and placed at (4, 0.5, 0.5), and the controller returns to
            // editing.
            play.Do("key Alpha2", "mouse 1000 560", "click", "mouse 1200 560", "click");
            Assert.Equal(SimpleObjectPlacementController.State.editing, Simple.GetState());
            Assert.Equal(new Vector3(4f, 0.5f, 0.5f), MapRoot.GetChild(1).position);

            // Alpha3 switches to delete. The clicks remove the Long and leave only the Tall.
            play.Do("key Alpha3", "click 1240 560", "click 960 540");
            Assert.Equal(new[] { "Blocks_Tall" }, MapRoot.Cast<Transform>().Select(t => t.name));
        }

        [Fact]
        public void SavingNeedsEveryFieldAndWritesTheMapThatLoadsBack()
        {
            NewMap(10, 8);
            // No preview image was set, so this first save writes no file.
            play.Do("press Long", "mouse 1000 560", "key E", "click", "key Escape", "call MapEditorUIManager.SaveMapPanel",
                "set MapName Lone", "set MapAuthor Me", "set MapDescription Test", "call MapEditorUIManager.SaveMap");
            string file = Application.dataPath + "/Resources/Maps/Lone.xml";
            Assert.False(File.Exists(file));

            Save("Lone");
            Assert.True(File.Exists(file));
            NewMap(4, 4);
            Assert.Equal(0, MapRoot.childCount);

            play.Do("call MapEditorUIManager.LoadMapPanel");
            Assert.Equal("Lone", play.Do("print LoadMapName.text"));
            // The load panel shows the saved author, description and a preview as wide as the
            // editor's preview setting.
            Assert.Equal("Me Test", play.Do("print LoadMapAuthor.text") + " " + play.Do("print LoadMapDescription.text"));
            Assert.Equal(SnappyMapEditor.Instance.mapPreviewImageWidth, GameObject.Find("LoadPreviewImage").GetComponent<RawImage>().texture.width);
            // Under a locale with a decimal comma the saved positions read the same.
            CultureInfo culture = CultureInfo.CurrentCulture;
            // de-DE writes decimals with a comma, so reading the saved positions must not depend
            // on the current culture. The finally block restores the culture even if loading
            // throws.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try { play.Do("press ConfirmLoad", "frames 2"); }
            finally { CultureInfo.CurrentCulture = culture; }

            Transform piece = MapRoot.GetChild(0);
            Assert.Equal("Blocks_Long", piece.name);
            Assert.Equal(new Vector3(0.5f, 0.5f, 0f), piece.position);
            Assert.Equal(90f, piece.eulerAngles.y, 3);
            Assert.Equal(new Vector2(10, 8), Grid.Instance.GetGridSize());
        }

        [Fact]
        public void AnInvalidMapIsNotSavedAndTheCameraGoesToTheBadPiece()
        {
            NewMap(10, 8);
            // At x 4.5 the 2-wide Long spans 3.5 to 5.5, past the 10-wide grid's edge at 5.
            play.Do("press Long", "mouse 1000 560", "click", "key Escape", "move Blocks_Long 4.5 0.5 0.5", "frames 2");
            Save("Bad");
            play.Do("frames 60");

            Assert.False(File.Exists(Application.dataPath + "/Resources/Maps/Bad.xml"));
            Assert.Equal("True", play.Do("print InvalidMapLabel:Text.enabled"));
            Assert.Equal("False", play.Do("print Save:Button.interactable"));
            Assert.Equal(4.5f, Camera.main.transform.position.x, 3);
        }

        [Fact]
        public void OverATiltedPieceTheChosenPieceStillFollowsTheCursor()
        {
            NewMap(10, 8);
            play.Do("press Cube", "mouse 1000 560", "click");
            // A loaded map may hold a piece turned by any angle.
            MapRoot.GetChild(0).eulerAngles = new Vector3(30f, 0f, 0f);
            play.Do("mouse 1000 600");
            Assert.Equal(new Vector3(0.5f, 1.5f, 1.5f), Current.transform.position);
        }

        [Fact]
        public void PiecesSnapOnTheirRotatedSize()
        {
            GameObject piece = Object.Instantiate(SnappyMapEditor.Instance.prefabManager.GetMapEditorPrefab("Blocks", "Long"));
            Obstruction o = piece.GetComponent<Obstruction>();
            // From (2.3, 0.2, 3.0) the Long goes to (2, 0.5, 3.5): the even x lands on a whole,
            // and the odd y and z land on halves.
            piece.transform.position = new Vector3(2.3f, 0.2f, 3.0f);
            o.SnapToGrid();
            Assert.Equal(new Vector3(2f, 0.5f, 3.5f), piece.transform.position);

            // Turning 90 degrees about y swaps width and depth, and turning about z swaps width
            // and height. At 45 degrees the unturned size is kept.
            piece.transform.eulerAngles = new Vector3(0f, 90f, 0f);
            Assert.Equal(new Vector3(1, 1, 2), o.GetDimensionsWithRotation());
            piece.transform.eulerAngles = new Vector3(0f, 0f, 90f);
            Assert.Equal(new Vector3(1, 2, 1), o.GetDimensionsWithRotation());
            piece.transform.eulerAngles = new Vector3(0f, 45f, 0f);
            Assert.Equal(new Vector3(2, 1, 1), o.GetDimensionsWithRotation());
        }

        [Fact]
        public void APieceCannotBePlacedOverAnotherOrOffTheGridUnlessItMayClip()
        {
            NewMap(10, 8);
            play.Do("press Long", "mouse 1000 560", "click", "press Cube", "mouse 0 0");
            PlacementObstruction placing = Current.GetComponent<PlacementObstruction>();

            // The Cube is set over the placed Long. It is invalid and the click adds nothing.
            Current.transform.position = new Vector3(0.5f, 0.5f, 0.5f);
            play.Do("frames 2");
            Assert.False(placing.canBuild);
            play.Do("click");
            Assert.Equal(1, MapRoot.childCount);

            // At x 5.5 the Cube is off the grid.
            Current.transform.position = new Vector3(5.5f, 0.5f, 0.5f);
            play.Do("frames 2");
            Assert.False(placing.canBuild);

            Current.transform.position = new Vector3(3.5f, 0.5f, 0.5f);
            play.Do("frames 2");
            Assert.True(placing.canBuild);

            // With allowClipping set, the overlap over the Long no longer blocks building.
            placing.allowClipping = true;
            Current.transform.position = new Vector3(0.5f, 0.5f, 0.5f);
            play.Do("frames 2");
            Assert.True(placing.canBuild);
        }

        [Fact]
        public void APieceOffTheGridStaysInvalidWhenAnOverlapEnds()
        {
            NewMap(10, 8);
            // The placed Long at x 5 spans 4 to 6 and is off the grid. The Cube overlaps it and
            // then leaves. The Long must stay invalid until it moves back inside the grid.
            play.Do("press Long", "mouse 1000 560", "click", "press Cube", "mouse 0 0", "move Blocks_Long 5 0.5 0.5",
                "move Blocks_Cube 4.5 0.5 0.5", "frames 2", "move Blocks_Cube -2.5 0.5 0.5", "frames 2");
            PlacementObstruction placed = MapRoot.GetChild(0).GetComponent<PlacementObstruction>();
            Assert.False(placed.canBuild);

            play.Do("move Blocks_Long 1 0.5 0.5", "frames 2");
            Assert.True(placed.canBuild);
        }

        [Fact]
        public void PrefabGroupNamesSplitAtTheFirstDivider()
        {
            // Names split at the first underscore only. A name without one has no group and keeps
            // its whole name.
            Assert.Equal("Walls", PrefabGroup.GetPrefabGroupFromGameObject("Walls_Brick_Red"));
            Assert.Equal("Brick_Red", PrefabGroup.GetGameObjectNameWithoutPrefabGroup("Walls_Brick_Red"));
            Assert.Null(PrefabGroup.GetPrefabGroupFromGameObject("Brick"));
            Assert.Equal("Brick", PrefabGroup.GetGameObjectNameWithoutPrefabGroup("Brick"));
            Assert.Equal("Walls_Brick", PrefabGroup.GetGameObjectNameWithPrefabGroup("Walls", "Brick"));
        }

        [Fact]
        public void APrefabGroupPathWithFoldersBeforeResourcesFindsItsPieces()
        {
            // The group path has folders before Resources, and a new PrefabManager must still find
            // the group's Cube.
            SnappyMapEditor.Instance.prefabGroups[0].paths = new List<string> { "Assets/MapEditor/Resources/Blocks" };
            PrefabManager prefabs = new GameObject("Prefabs").AddComponent<PrefabManager>();
            Assert.NotNull(prefabs.GetMapEditorPrefab("Blocks", "Cube"));
        }

        [Fact]
        public void AMapFileThatCannotBeReadIsSkippedAndTheOthersLoad()
        {
            string dir = WriteMap("Good", "");
            // Cut.xml is cut off mid-element. GetMaps leaves it out, and loading from the build
            // folder still finds Good.xml.
            File.WriteAllText(dir + "/Cut.xml", "<Map><MapInfo><MapName>Cut</MapName>");

            Assert.Equal(new[] { "Good" }, SnappyMapEditor.Instance.mapManager.GetMaps(true).Keys);
            SnappyMapEditor.Instance.mapDirectoryBuild = dir;
            SnappyMapEditor.Instance.mapManager.LoadMapsFromBuildDirectory();
            Assert.NotNull(SnappyMapEditor.Instance.mapManager.GetMap("Good.xml"));
        }

        [Theory]
        [InlineData("<X>one</X>", "Invalid position value, Blocks_Cube")]
        [InlineData("<X>1</X>", "Unable to find specified prefab, Blocks_Sphere")]
        public void ABrokenMapReportsFailureThroughTheLoadCallback(string x, string message)
        {
            // A non-numeric X gives the position error for the Cube. A readable X with an unknown
            // Sphere gives the prefab error.
            string name = message.EndsWith("Sphere") ? "Blocks_Sphere" : "Blocks_Cube";
            WriteMap("Broken", "<Prefab><Name>" + name + "</Name><Pos>" + x + "<Y>0.5</Y><Z>0.5</Z></Pos><Rot><X>0</X><Y>0</Y><Z>0</Z></Rot></Prefab>");
            string result = null;

            // The map list is refreshed with GetMaps(true) before LoadMap asks for the new file by
            // name.
            SnappyMapEditor.Instance.mapManager.GetMaps(true);
            SnappyMapEditor.Instance.mapManager.LoadMap("Broken", false, (ok, msg) => result = ok + " " + msg);

            // The callback's false becomes "False" when joined with the message, so one string
            // checks both values.
            Assert.Equal("False " + message, result);
        }
    }
}
