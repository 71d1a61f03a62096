/*
 * Drives the map editor's advanced placement mode end to end: each test scripts commands through a
 * Play driver for the SME_MapEditor scene, then checks the controller's state and current object,
 * piece transforms, panel visibility and the active scene. xUnit builds a new instance of the
 * class for each test, so each test starts from its own Play. AdvancedMap is the shared setup that
 * opens a 10 by 8 map in advanced mode. OverUI swaps the controller's over-UI check for a field
 * the test sets, and exposes the protected rounding helper.
 */
using SME;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class AdvancedEditorTests
    {
        /// <summary>The advanced controller with its UI check answered by the test.</summary>
        public class OverUI : AdvancedObjectPlacementController
        {
            public bool pointerOverUI;
            /// <summary>
            /// RoundToInterval must be static, since it is called here without an instance, so
            /// rounding can be tested without a scene.
            /// </summary>
            public static int Round(int num, int interval) { return RoundToInterval(num, interval); }
            /// <summary>
            /// Lets a test decide whether a click counts as over the UI, with no UI hit test behind
            /// it.
            /// </summary>
            protected override bool HitUIObject() { return pointerOverUI; }
        }

        readonly Play play = new Play("SME_MapEditor");
        /// <summary>
        /// Read from the singleton on every use, not cached, so a controller swapped onto it is
        /// what later lines see.
        /// </summary>
        AdvancedObjectPlacementController Advanced { get { return SnappyMapEditor.Instance.advancedObjectPlacementController; } }

        void AdvancedMap()
        {
            play.Do("call MapEditorUIManager.NewMapPanel", "set WidthSlider 10", "set HeightSlider 8",
                "call MapEditorUIManager.SwitchToAdvancedMode", "call MapEditorUIManager.CreateNewMap");
        }

        [Fact]
        public void AChosenPieceIsCreatedAtTheViewCentreAndMovesAlongTheDraggedAxisOnly()
        {
            AdvancedMap();
            play.Do("press Tall");
            GameObject piece = Advanced.GetCurrentObject();
            // A chosen piece appears at (0, 1, 0) with the controller in its moving state.
            Play.Near(new Vector3(0f, 1f, 0f), piece.transform.position);
            Assert.Equal(AdvancedObjectPlacementController.State.moving, Advanced.GetState());

            play.Do("mouse 1100 540", "mousedown", "mouse 1200 560", "mouse 1230 560", "mouseup");
            // After the drag from (1100, 540) to (1230, 560), the piece is expected at x 2.5 and z
            // 0.5, its height still 1.
            Play.Near(new Vector3(2.5f, 1f, 0.5f), piece.transform.position);

            play.Do("key Alpha5");
            // The Z handle's world position is turned into screen pixels so that the mousedown
            // lands on it.
            Vector3 handle = Camera.main.WorldToScreenPoint(GameObject.Find("RotateGizmo(Clone)").transform.Find("Z").position);
            play.Do("mouse " + (int)handle.x + " " + (int)handle.y, "mousedown", "axis \"Mouse X\" 20", "axis \"Mouse X\" 30");
            // The precision argument 2 compares to two decimal places; while the button is held,
            // the two Mouse X steps of 20 and 30 leave the angle at 100.
            Assert.Equal(100f, piece.transform.eulerAngles.z, 2);
            play.Do("mouseup");
            // On release the angle snaps from 100 to 90.
            Assert.Equal(90f, piece.transform.eulerAngles.z, 2);
        }

        [Fact]
        public void ClickingSelectsDeletingRemovesAndFocusLooksAtThePiece()
        {
            AdvancedMap();
            play.Do("press Long", "key Alpha1", "key Alpha4");
            // After Alpha1 and Alpha4, no piece is current, so the click that follows is what
            // selects one.
            Assert.Null(Advanced.GetCurrentObject());

            play.Do("click 960 540");
            GameObject piece = Advanced.GetCurrentObject();
            Assert.Equal("Blocks_Long", piece.name);
            // Assert.Single fails on none as well as on two or more of these components.
            Assert.Single(piece.GetComponents<PlacementObstruction>());
            // The 60 frames give the camera time to reach (0, 10, 0).
            play.Do("key C", "frames 60");
            Play.Near(new Vector3(0f, 10f, 0f), Camera.main.transform.position);

            play.Do("key Alpha3", "click 960 540");
            // Compared with == rather than Assert.Null, so UnityEngine.Object equality, under
            // which a destroyed object equals null, decides it.
            Assert.True(piece == null);
        }

        [Fact]
        public void ModesSwitchControllersPanelsAndTheHighlightedButton()
        {
            play.Do("call MapEditorUIManager.SwitchToAdvancedMode");
            Assert.False(SnappyMapEditor.Instance.simpleObjectPlacementController.enabled);
            Assert.True(Advanced.enabled);
            play.Do("call MapEditorUIManager.SwitchToSimpleMode");
            Assert.True(SnappyMapEditor.Instance.simpleObjectPlacementController.enabled);
            Assert.False(Advanced.enabled);
            // Going back to simple mode also leaves the advanced controller in its viewing state.
            Assert.Equal(AdvancedObjectPlacementController.State.viewing, Advanced.GetState());

            play.Do("key Escape");
            // print answers with the value as text, so activeSelf is compared as "True" or
            // "False".
            Assert.Equal("False", play.Do("print MapEditorUIManager.settingsPanel.activeSelf"));
            Assert.Equal("True", play.Do("print MapEditorUIManager.optionsPanelSimple.activeSelf"));
            play.Do("key Alpha3");
            Toggle delete = GameObject.Find("Delete").GetComponent<Toggle>();
            // Alpha3 marks Delete as the chosen tool by setting its normalColor to its
            // highlightedColor, while View keeps a different normal color.
            Assert.Equal(delete.colors.highlightedColor, delete.colors.normalColor);
            Assert.NotEqual(delete.colors.highlightedColor, GameObject.Find("View").GetComponent<Toggle>().colors.normalColor);
            play.Do("key Escape");
            Assert.Equal("True", play.Do("print MapEditorUIManager.settingsPanel.activeSelf"));

            play.Do("call MapEditorUIManager.PrefabGroupsPanel");
            Assert.Equal("True", play.Do("print MapEditorUIManager.prefabGroupsPanel.activeSelf"));
            play.Do("call MapEditorUIManager.ConfirmPrefabGroup", "call MapEditorUIManager.ShowControls");
            Assert.Equal("True", play.Do("print MapEditorUIManager.objectsPanel.activeSelf"));
            Assert.Equal("True", play.Do("print MapEditorUIManager.controlsPanel.activeSelf"));

            play.Do("call MapEditorUIManager.MainMenu");
            Assert.Equal("SME_MainMenu", Host.ActiveScene);
        }

        [Fact]
        public void RotationsRoundHalfUpToTheSnapInterval()
        {
            Assert.Equal(0, OverUI.Round(44, 90));
            // Halves round up: with interval 90, 44 gives 0 and 45 gives 90; 359 gives 360, not
            // wrapped to 0; with interval 15, 29 gives 30.
            Assert.Equal(90, OverUI.Round(45, 90));
            Assert.Equal(360, OverUI.Round(359, 90));
            Assert.Equal(30, OverUI.Round(29, 15));
        }

        [Fact]
        public void LeavingAStateCleansUpItsGizmosAndSelection()
        {
            AdvancedMap();
            play.Do("press Cube");
            GameObject piece = Advanced.GetCurrentObject();
            play.Do("key Alpha5");
            // The rotate gizmo is parented to the selected piece, while the move gizmo stays at
            // the root.
            Assert.Equal(piece.transform, GameObject.Find("RotateGizmo(Clone)").transform.parent);
            Assert.Null(GameObject.Find("MoveGizmo(Clone)").transform.parent);

            play.Do("key Alpha3");
            Assert.Null(Advanced.GetCurrentObject());
            Assert.Null(GameObject.Find("RotateGizmo(Clone)").transform.parent);
            // Leaving the state drops the selection, unparents the gizmo and puts the piece back
            // on the SME_Obstruction layer.
            Assert.Equal(LayerMask.NameToLayer("SME_Obstruction"), piece.layer);
        }

        [Fact]
        public void AClickOverTheUISelectsNothing()
        {
            AdvancedMap();
            GameObject hub = GameObject.Find("SnappyMapEditor");
            // The stock controller is disabled and OverUI takes its place on the singleton, so
            // later steps that go through the singleton reach it.
            Advanced.enabled = false;
            OverUI controller = hub.AddComponent<OverUI>();
            SnappyMapEditor.Instance.advancedObjectPlacementController = controller;
            play.Do("press Cube", "key Alpha1", "key Alpha4");

            controller.pointerOverUI = true;
            play.Do("click 960 540");
            // The same centre click selects nothing while the override reports the pointer over
            // UI, and selects a piece once the flag is cleared.
            Assert.Null(controller.GetCurrentObject());
            controller.pointerOverUI = false;
            play.Do("click 960 540");
            Assert.NotNull(controller.GetCurrentObject());
        }
    }
}
