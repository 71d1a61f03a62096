/*
 * Drives the 2D map editor scene through Play commands (UI calls, slider values, mouse moves,
 * clicks and keys). It checks piece snapping, placement validity, editing and deleting, camera
 * limits and focus, and saving and loading. Each test builds its own scene through the play field.
 * NewMap and Save wrap the UI call sequences that most tests begin or end with. Expected positions
 * are world units on the grid with pieces on the z -1 plane. Worked snap numbers are traced in the
 * last test.
 */
using System.IO;
using System.Linq;
using SME;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MapEditor2DTests
    {
        /// <summary>The advanced controller holding a piece the test gives it (the 3D controller cannot select 2D pieces).</summary>
        public class Holding : AdvancedObjectPlacementController
        {
            /// <summary>
            /// Sets the protected currentObject directly, bypassing selection, so the advanced
            /// controller's focus key has a piece to go to.
            /// </summary>
            public void Hold(GameObject piece) { currentObject = piece; }
        }

        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets a freshly loaded editor
        /// scene.
        /// </summary>
        readonly Play play = new Play("SME_MapEditor2D");
        SimpleObjectPlacementController Simple { get { return SnappyMapEditor.Instance.simpleObjectPlacementController; } }
        GameObject Current { get { return Simple.GetCurrentObject(); } }
        Transform MapRoot { get { return SnappyMapEditor.Instance.mapManager.GetMapRoot().transform; } }
        Camera Cam { get { return Camera.main; } }

        void NewMap(int width, int height)
        {
            // The sliders are set after the panel opens and before CreateNewMap, which reads their
            // values.
            play.Do("call MapEditorUIManager2D.NewMapPanel", "set WidthSlider " + width, "set HeightSlider " + height, "call MapEditorUIManager2D.CreateNewMap");
        }

        void Save(string name)
        {
            // The preview steps come first. The saving test shows that the same field values
            // without them write no file.
            play.Do("call MapEditorUIManager2D.SetMapPreviewImage", "key Space",
                "set MapName " + name, "set MapAuthor Me", "set MapDescription Test", "call MapEditorUIManager2D.SaveMap");
        }

        [Fact]
        public void NewMapClearsTheMapShowsTheSizedGridAndBoundsTheCameraToIt()
        {
            NewMap(10, 8);
            // This puts a piece on the first map so the second NewMap has something to clear.
            play.Do("press Long", "mouse 1000 560", "click");
            NewMap(11, 7);

            Assert.Equal(new Vector2(11, 7), Grid2D.Instance.GetGridSize());
            Assert.True(Grid2D.Instance.GetComponent<SpriteRenderer>().enabled);
            // Pieces are counted only after a frame. Objects removed with Unity's Object.Destroy
            // leave the hierarchy only at the end of a frame.
            play.Do("frames 1");
            Assert.Equal(0, MapRoot.childCount);
            // Odd sizes lose their half: 11 by 7 bounds the camera to -5..5 by -3..3.
            play.Do("mouse 960 540", "mousedown 2", "mouse 1960 40", "mouseup 2");
            Play.Near(new Vector3(-5f, 3f, -10f), Cam.transform.position);
        }

        [Fact]
        public void AChosenPieceFollowsTheMouseOnItsPlaneSnappedTurnsAboutZAndAClickPlacesIt()
        {
            NewMap(10, 8);
            play.Do("press Long", "mouse 1000 560");
            // The Long is 2 by 1, so its even width centres on a whole x (0) and its odd height on
            // a half y (0.5).
            Play.Near(new Vector3(0f, 0.5f, -1f), Current.transform.position);
            play.Do("click");
            Assert.Equal("Tiles_Long", MapRoot.GetChild(0).name);
            Play.Near(new Vector3(0f, 0.5f, -1f), MapRoot.GetChild(0).position);

            // The next copy comes at once; turned, its odd width lands on half cells.
            play.Do("key E", "mouse 1300 560");
            // Turned 90 degrees about z it becomes 1 by 2, so x lands on a half (3.5) and y on a
            // whole (0).
            Assert.Equal(90f, Current.transform.eulerAngles.z, 3);
            Play.Near(new Vector3(3.5f, 0f, -1f), Current.transform.position);
            play.Do("click");
            Assert.Equal(2, MapRoot.childCount);
        }

        [Fact]
        public void APieceIsNotPlacedOverAnotherOrOffTheGrid()
        {
            NewMap(10, 8);
            play.Do("press Long", "mouse 1000 560", "click", "press Square", "mouse 1000 560", "click");
            // The Square over the placed Long shows it cannot be built, and the click adds
            // nothing.
            Assert.False(Current.GetComponent<PlacementObstruction2D>().canBuild);
            Assert.Equal(1, MapRoot.childCount);

            // At x 6.5 the Square is past the 10-wide grid's edge at 5, so the click is ignored.
            // The next click, inside the grid, places it.
            play.Do("mouse 1600 560", "click");
            Play.Near(new Vector3(6.5f, 0.5f, -1f), Current.transform.position);
            Assert.Equal(1, MapRoot.childCount);

            play.Do("mouse 1400 560", "click");
            Assert.Equal(2, MapRoot.childCount);
        }

        [Fact]
        public void APieceThatLeftAnOverlapOffTheGridIsPlacedOnAnEmptyCellAndShowsValid()
        {
            NewMap(10, 8);
            // The Long is moved half off the grid while the Square overlaps it. Then the Long
            // moves back and the Square moves to an empty cell. The Square must drop its stale
            // invalid state when both the overlap and the off-grid piece are gone.
            play.Do("press Long", "mouse 1000 560", "click", "move Tiles_Long 5 0.5", "press Square", "mouse 1500 560", "frames 2",
                "move Tiles_Long 0 0.5", "frames 2", "mouse 700 400", "frames 2");

            Assert.True(Current.GetComponent<PlacementObstruction2D>().canBuild);
            Renderer cube = Current.transform.Find("Cube").GetComponent<Renderer>();
            Assert.True(cube.gameObject.activeSelf);
            // A valid preview shows the Cube child in green at 0.2 alpha.
            Assert.Equal(new Color(0f, 1f, 0f, .2f), cube.material.color);
            play.Do("click");
            Assert.Equal(2, MapRoot.childCount);
        }

        [Fact]
        public void EditPicksAPieceUpDeleteRemovesItAndTheHighlightFollowsTheCursor()
        {
            NewMap(10, 8);
            // Alpha2 switches to Edit after placing a Long and a Tall. The highlight then sits on
            // whichever piece is under the cursor.
            play.Do("press Long", "mouse 1000 560", "click", "press Tall", "mouse 700 400", "click", "key Alpha2", "mouse 1000 560");
            Transform highlight = GameObject.Find("Highlight Object").transform;
            Play.Near(new Vector3(0f, 0.5f, -1f), highlight.position);
            play.Do("mouse 700 400");
            Play.Near(new Vector3(-2.5f, -1f, -1f), highlight.position);

            // A click in Edit picks the Long up: the state becomes placing and the original is
            // hidden. Switching to delete with Alpha3 puts it back.
            play.Do("mouse 1000 560", "click");
            Assert.Equal(SimpleObjectPlacementController.State.placing, Simple.GetState());
            Assert.Equal(1, MapRoot.Cast<Transform>().Count(t => t.gameObject.activeSelf));
            play.Do("key Alpha3", "frames 1");
            Assert.Equal(2, MapRoot.Cast<Transform>().Count(t => t.gameObject.activeSelf));

            // The Long is picked up and placed at (2, 0.5), and the controller returns to editing.
            play.Do("key Alpha2", "mouse 1000 560", "click", "mouse 1200 560", "click");
            Assert.Equal(SimpleObjectPlacementController.State.editing, Simple.GetState());
            Play.Near(new Vector3(2f, 0.5f, -1f), MapRoot.GetChild(1).position);

            // The empty cell below the Tall holds nothing to delete.
            play.Do("key Alpha3", "click 710 190");
            Assert.Equal(2, MapRoot.childCount);
            // Clicking the Long while in delete removes it, leaving only the Tall.
            play.Do("click 1200 560", "click 960 540");
            Assert.Equal(new[] { "Tiles_Tall" }, MapRoot.Cast<Transform>().Select(t => t.name));
        }

        [Fact]
        public void TheCameraPansZoomsStaysInTheGridAndFocusesOnTheSelectedPiece()
        {
            // From the start the camera keeps to the (hidden) default 10 by 10 grid.
            play.Do("mouse 960 540", "mousedown 2", "mouse 1960 540", "mouseup 2");
            Play.Near(new Vector3(-5f, 0f, -10f), Cam.transform.position);

            NewMap(20, 16);
            play.Do("press Long", "mouse 1300 700", "click");
            GameObject piece = MapRoot.GetChild(0).gameObject;
            // A left-button drag pans, and the result (-8, -3) lies within the 20 by 16 grid's ±10
            // by ±8 range.
            play.Do("mouse 960 540", "mousedown 1", "mouse 1060 640", "mouseup 1");
            Play.Near(new Vector3(-8f, -3f, -10f), Cam.transform.position);
            // A scroll of 2 zooms to 4.4. A scroll of 100 is clamped at size 1, and the gizmo
            // camera follows the main camera's size.
            play.Do("axis \"Mouse ScrollWheel\" 2");
            Assert.Equal(4.4f, Cam.orthographicSize, 0.001f);
            play.Do("axis \"Mouse ScrollWheel\" 100");
            Assert.Equal(1f, Cam.orthographicSize);
            Assert.Equal(1f, GameObject.Find("Gizmo Camera").GetComponent<Camera>().orthographicSize);

            // The Holding controller replaces the advanced one. With nothing held, the focus key C
            // leaves the camera where it was.
            Holding holding = GameObject.Find("SnappyMapEditor").AddComponent<Holding>();
            SnappyMapEditor.Instance.advancedObjectPlacementController = holding;
            play.Do("call MapEditorUIManager2D.SwitchToAdvancedMode", "key C", "frames 60");
            Play.Near(new Vector3(-8f, -3f, -10f), Cam.transform.position);

            // With a piece held, C brings the camera within 0.1 of it and sets the gizmo camera's
            // size near 10.
            holding.Hold(piece);
            play.Do("key C", "frames 60");
            Assert.True(Vector2.Distance(piece.transform.position, Cam.transform.position) <= 0.1f);
            Assert.Equal(10f, GameObject.Find("Gizmo Camera").GetComponent<Camera>().orthographicSize, 0.1f);
        }

        [Fact]
        public void SavingNeedsEveryFieldAndAPreviewAndTheMapLoadsBackWithoutItsEditingParts()
        {
            NewMap(10, 8);
            // SaveMap is called without a preview image, so no file may be written.
            play.Do("press Long", "mouse 1000 560", "key E", "click", "press Square", "mouse 700 400", "click", "key Escape",
                "call MapEditorUIManager2D.SaveMapPanel", "set MapName Duo", "set MapAuthor Me", "set MapDescription Test", "call MapEditorUIManager2D.SaveMap");
            string file = Application.dataPath + "/Resources/Maps/Duo.xml";
            Assert.False(File.Exists(file));

            Save("Duo");
            Assert.True(File.Exists(file));
            NewMap(4, 4);
            play.Do("call MapEditorUIManager2D.LoadMapPanel");
            Assert.Equal("Duo", play.Do("print LoadMapName.text"));
            play.Do("press ConfirmLoad", "frames 2");

            Assert.Equal(new Vector2(10, 8), Grid2D.Instance.GetGridSize());
            Assert.Equal(new[] { "Tiles_Long", "Tiles_Square" }, MapRoot.Cast<Transform>().Select(t => t.name));
            Transform piece = MapRoot.GetChild(0);
            // The turned Long loads back at (0.5, 0) with its 90 degrees, and the Square loads at
            // (-2.5, -1.5). Loaded pieces carry no Obstruction2D or BoxCollider2D.
            Play.Near(new Vector3(0.5f, 0f, -1f), piece.position);
            Assert.Equal(90f, piece.eulerAngles.z, 3);
            Play.Near(new Vector3(-2.5f, -1.5f, -1f), MapRoot.GetChild(1).position);
            Assert.All(MapRoot.Cast<Transform>(), t => Assert.True(t.GetComponent<Obstruction2D>() == null && t.GetComponent<BoxCollider2D>() == null));

            play.Do("call MapEditorUIManager2D.MainMenu");
            Assert.Equal("SME_MainMenu2D", Host.ActiveScene);
        }

        [Fact]
        public void AnInvalidMapIsNotSavedAndTheCameraGoesToTheBadPiece()
        {
            NewMap(10, 8);
            // At x 4.5 the 2-wide Long spans 3.5 to 5.5, past the grid's edge at 5, so the map is
            // invalid.
            play.Do("press Long", "mouse 1000 560", "click", "key Escape", "move Tiles_Long 4.5 0.5", "frames 2");
            Save("Bad");
            play.Do("frames 60");

            Assert.False(File.Exists(Application.dataPath + "/Resources/Maps/Bad.xml"));
            Assert.Equal("True", play.Do("print InvalidMapLabel:Text.enabled"));
            Assert.Equal("False", play.Do("print Save:Button.interactable"));
            // After a failed save the camera goes to the bad piece.
            Assert.Equal(4.5f, Cam.transform.position.x, 0.1f);
            Assert.Equal(0.5f, Cam.transform.position.y, 0.1f);
        }

        [Fact]
        public void GoingToABadPieceBeyondItsBoundsTheCameraStopsAtTheEdgeAndThenPansAgain()
        {
            NewMap(10, 8);
            // With the Long at x 8, the camera's move toward it stops at the edge limit of 5. A
            // later drag still pans it freely to -5.
            play.Do("press Long", "mouse 1000 560", "click", "key Escape", "move Tiles_Long 8 0.5", "frames 2");
            Save("Far");
            play.Do("frames 90");
            Assert.Equal(5f, Cam.transform.position.x, 0.1f);

            play.Do("mouse 960 540", "mousedown 2", "mouse 1960 540", "mouseup 2", "frames 2");
            Assert.Equal(-5f, Cam.transform.position.x, 0.1f);
        }

        [Fact]
        public void PiecesSnapOnTheirRotatedSizeAndFitOnXAndYOnly()
        {
            // The Long snaps from (2.3, 0.2) to (2, 0.5). From (-0.7, 0.75) it goes to (-1, 1.5):
            // on the odd side y lands on 1.5, not the nearer 0.5.
            GameObject piece = Object.Instantiate(SnappyMapEditor.Instance.prefabManager.GetMapEditorPrefab("Tiles", "Long"));
            Obstruction2D o = piece.GetComponent<Obstruction2D>();
            piece.transform.position = new Vector3(2.3f, 0.2f, -1f);
            o.SnapToGrid();
            Play.Near(new Vector3(2f, 0.5f, -1f), piece.transform.position);
            piece.transform.position = new Vector3(-0.7f, 0.75f, -1f);
            o.SnapToGrid();
            Play.Near(new Vector3(-1f, 1.5f, -1f), piece.transform.position);

            // Turned 90 degrees it measures 1 by 2, so (-0.7, 0.75) now snaps to (-0.5, 1). At 45
            // degrees the unturned 2 by 1 is kept.
            piece.transform.eulerAngles = new Vector3(0f, 0f, 90f);
            Assert.Equal(new Vector2(1, 2), o.GetDimensionsWithRotation());
            piece.transform.position = new Vector3(-0.7f, 0.75f, -1f);
            o.SnapToGrid();
            Play.Near(new Vector3(-0.5f, 1f, -1f), piece.transform.position);
            piece.transform.eulerAngles = new Vector3(0f, 0f, 45f);
            Assert.Equal(new Vector2(2, 1), o.GetDimensionsWithRotation());

            piece.transform.eulerAngles = Vector3.zero;
            piece.transform.position = new Vector3(0f, 0.5f, -1f);
            BoxCollider2D box = piece.GetComponent<BoxCollider2D>();
            // FitsInCube ignores z: a cube at z 5 with zero depth still fits. Shifting the cube
            // 0.5 in x or 0.1 in y makes it fail.
            Assert.True(box.FitsInCube(new Vector3(0f, 0.5f, 5f), new Vector3(2f, 1f, 0f)));
            Assert.False(box.FitsInCube(new Vector3(0.5f, 0.5f, -1f), new Vector3(2f, 1f, 1f)));
            Assert.False(box.FitsInCube(new Vector3(0f, 0.4f, -1f), new Vector3(2f, 1f, 1f)));
        }
    }
}
