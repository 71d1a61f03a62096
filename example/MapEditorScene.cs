// SME_MapEditor as its scene file holds it: the editor hub with its managers and controllers, the
// camera, the UI panels wired to MapEditorUIManager, and one prefab group of blank pieces and props.
using SME;
using UnityEngine;
using UnityEngine.UI;
using static Example.Build;

namespace Example
{
    public static class MapEditorScene
    {
        /// <summary>
        /// Serves both as the prefab group's name and as the resource path prefix in Piece, so the
        /// pieces end up under keys such as "Blocks/Cube".
        /// </summary>
        public const string PrefabGroupName = "Blocks";

        /// <summary>
        /// Every step after the first reads or fills fields on the editor the hub returns, so the
        /// hub must be created first; the camera, event system and UI follow.
        /// </summary>
        public static void Build()
        {
            // The hub gets the "Blocks" pieces plus the Props group; the returned editor exposes
            // the map, prefab and advanced placement parts configured below.
            SnappyMapEditor editor = Hub<MapManager, SimpleObjectPlacementController>(PieceGroup());
            editor.gameObject.AddComponent<InputManager>();
            AdvancedObjectPlacementController advanced = editor.advancedObjectPlacementController;

            editor.mapManager.gridPrefab = GridPrefab(editor);
            // Set to the same value as the menu and play hubs, so the editor and the menus list
            // maps from one place.
            editor.mapManager.loadMapsFromBuildDirectory = false;
            editor.prefabManager.missingIcon = Blank(64, 64, "MissingIcon");
            // Both gizmos take the editor's axis layer, the same layer AxisComponent.Awake reads
            // from SnappyMapEditor.Instance, so handle layers agree either way.
            advanced.moveGizmoPrefab = GizmoPrefab("MoveGizmo", editor.axisLayer);
            advanced.rotateGizmoPrefab = GizmoPrefab("RotateGizmo", editor.axisLayer);

            GameObject cam = Obj("Main Camera", null, typeof(Camera));
            cam.tag = "MainCamera";
            // Fifteen units up with a 90 degree pitch, the camera looks straight down onto the
            // grid, whose top face is the plane y = 0.
            cam.transform.position = new Vector3(0f, 15f, 0f);
            cam.transform.eulerAngles = new Vector3(90f, 0f, 0f);
            cam.AddComponent<MapEditorCamera>();

            // UI buttons and toggles only receive pointer input when an EventSystem is present in
            // the scene.
            EventSystem();
            BuildUI<MapEditorUIManager>();
        }

        static GameObject GridPrefab(SnappyMapEditor editor)
        {
            // Grid's Awake gives this object its layer and an Obstruction of width by 0 by height;
            // this only adds the renderer and the component.
            GameObject grid = Obj("Grid", null, typeof(MeshRenderer));
            grid.AddComponent<Grid>();
            return Prefab(grid);
        }

        /// <summary>
        /// Move and rotate gizmos have the same shape and differ only in name: three handles
        /// meeting at the root.
        /// </summary>
        static GameObject GizmoPrefab(string name, string axisLayer)
        {
            GameObject root = Obj(name);
            // Each bar is one unit long and centred half a unit out, so the X bar at (0.5, 0, 0)
            // with size (1, 0.1, 0.1) spans x from 0 to 1 and starts at the gizmo's origin.
            Handle(root, "X", AxisComponent.Axis.X, new Vector3(0.5f, 0f, 0f), new Vector3(1f, 0.1f, 0.1f), axisLayer);
            Handle(root, "Y", AxisComponent.Axis.Y, new Vector3(0f, 0.5f, 0f), new Vector3(0.1f, 1f, 0.1f), axisLayer);
            Handle(root, "Z", AxisComponent.Axis.Z, new Vector3(0f, 0f, 0.5f), new Vector3(0.1f, 0.1f, 1f), axisLayer);
            return Prefab(root);
        }

        /// <summary>
        /// A child box with a collider on the axis layer, so gizmo raycasts can pick the handle,
        /// and an AxisComponent naming its axis.
        /// </summary>
        static void Handle(GameObject root, string name, AxisComponent.Axis axis, Vector3 position, Vector3 size, string axisLayer)
        {
            GameObject h = Obj(name, root.transform, typeof(MeshRenderer));
            h.layer = LayerMask.NameToLayer(axisLayer);
            h.transform.localPosition = position;
            // The collider's centre stays at zero, so the box sits exactly at the handle's local
            // position.
            h.AddComponent<BoxCollider>().size = size;
            h.AddComponent<AxisComponent>().axis = axis;
        }

        /// <summary>The "Blocks" pieces and, under Resources/Props, those that react to play mode (the menu and play scene use the same).</summary>
        internal static PrefabGroup PieceGroup() { return Group(PrefabGroupName, "Props"); }

        /// <summary>The pieces of the "Blocks" group.</summary>
        internal static void Pieces()
        {
            // Sizes are in grid cells: Cube is 1 by 1 by 1, Long is two cells along x, Tall two
            // cells along y.
            Piece("Cube", 1, 1, 1);
            Piece("Long", 2, 1, 1);
            Piece("Tall", 1, 2, 1);
        }

        /// <summary>A blank piece of the given grid size, registered under Resources/Blocks as its prefab file.</summary>
        static void Piece(string name, int x, int y, int z)
        {
            // With Piece("Long", 2, 1, 1), the obstruction gets sizeX 2, sizeY 1, sizeZ 1 and the
            // prefab is registered as "Blocks/Long".
            GameObject piece = Obj(name, null, typeof(MeshRenderer));
            Obstruction o = piece.AddComponent<Obstruction>();
            Set(o, "sizeX", x);
            Set(o, "sizeY", y);
            Set(o, "sizeZ", z);
            Host.RegisterResource(PrefabGroupName + "/" + name, Prefab(piece));
        }

        /// <summary>
        /// Builds one canvas holding a UI manager of type T and assigns its panels and controls;
        /// buttons and toggles name their handler methods by string, so renaming a handler method
        /// means changing the matching string here.
        /// </summary>
        internal static void BuildUI<T>(bool advancedPlacement = true) where T : MapEditorUIManager
        {
            GameObject canvas = Obj("Canvas", null, typeof(RectTransform));
            MapEditorUIManager ui = canvas.AddComponent<T>();
            Transform c = canvas.transform;

            ui.objectsPanel = Panel("ObjectsPanel", c, false);
            ObjectList list = ui.objectsPanel.AddComponent<ObjectList>();
            // The list lays out icon buttons in two columns at x −40 and 40, the first row at y
            // −40, with a button height of 80.
            list.content = Obj("Content", ui.objectsPanel.transform, typeof(RectTransform)).GetComponent<RectTransform>();
            list.column1XPosition = -40f;
            list.column2XPosition = 40f;
            list.startingYPosition = -40f;
            list.buttonHeight = 80f;
            list.prefabButton = ObjectIconPrefab();
            Button("PrefabGroups", ui.objectsPanel.transform, ui, "PrefabGroupsPanel");

            ui.prefabGroupsPanel = Panel("PrefabGroupsPanel", c);
            Button("ConfirmPrefabGroup", ui.prefabGroupsPanel.transform, ui, "ConfirmPrefabGroup");
            Button("CancelPrefabGroup", ui.prefabGroupsPanel.transform, ui, "CancelPrefabGroup");

            ui.optionsPanelSimple = Panel("OptionsPanelSimple", c, false);
            // Sharing one ToggleGroup keeps just one of View, Edit and Delete on at a time.
            ToggleGroup simpleModes = ui.optionsPanelSimple.AddComponent<ToggleGroup>();
            ui.viewButton = ModeToggle("View", ui.optionsPanelSimple.transform, simpleModes, ui, "ViewMode");
            ui.editButton = ModeToggle("Edit", ui.optionsPanelSimple.transform, simpleModes, ui, "EditMode");
            ui.deleteButton = ModeToggle("Delete", ui.optionsPanelSimple.transform, simpleModes, ui, "DeleteMode");

            ui.optionsPanelAdvanced = Panel("OptionsPanelAdvanced", c, false);
            ToggleGroup advancedModes = ui.optionsPanelAdvanced.AddComponent<ToggleGroup>();
            // The advanced panel reuses the ViewMode and DeleteMode handlers but with distinct
            // object names, so its toggles do not clash with the simple panel's.
            ui.view = ModeToggle("AdvancedView", ui.optionsPanelAdvanced.transform, advancedModes, ui, "ViewMode");
            ui.move = ModeToggle("Move", ui.optionsPanelAdvanced.transform, advancedModes, ui, "MoveMode");
            ui.rotate = ModeToggle("Rotate", ui.optionsPanelAdvanced.transform, advancedModes, ui, "RotateMode");
            ui.delete = ModeToggle("AdvancedDelete", ui.optionsPanelAdvanced.transform, advancedModes, ui, "DeleteMode");

            ui.settingsPanel = Panel("SettingsPanel", c);
            Transform s = ui.settingsPanel.transform;
            ToggleGroup methods = ui.settingsPanel.AddComponent<ToggleGroup>();
            ui.simpleMode = ModeToggle("SimpleMode", s, methods, ui, "SwitchToSimpleMode");
            // When advancedPlacement is false, ui.advancedMode stays unset and SimpleMode is the
            // only toggle in the placement-method group.
            if (advancedPlacement) ui.advancedMode = ModeToggle("AdvancedMode", s, methods, ui, "SwitchToAdvancedMode");
            Button("NewMap", s, ui, "NewMapPanel");
            Button("SaveMap", s, ui, "SaveMapPanel");
            Button("LoadMap", s, ui, "LoadMapPanel");
            Button("Controls", s, ui, "ShowControls");
            Button("MainMenu", s, ui, "MainMenu");
            Button("CloseSettings", s, ui, "CancelSettings");

            ui.saveMapPanel = Panel("SaveMapPanel", c);
            Transform sv = ui.saveMapPanel.transform;
            ui.mapNameInput = Input("MapName", sv);
            ui.mapDescriptionInput = Input("MapDescription", sv);
            ui.mapAuthorInput = Input("MapAuthor", sv);
            ui.invalidMapLabel = Text("InvalidMapLabel", sv, "The map has invalid pieces");
            ui.savePreviewImage = RawImage("SavePreviewImage", sv);
            Button("SetPreviewImage", sv, ui, "SetMapPreviewImage");
            ui.saveMapButton = Button("Save", sv, ui, "SaveMap");
            Button("CancelSave", sv, ui, "CancelSaveMap");

            ui.loadMapPanel = Panel("LoadMapPanel", c, false);
            Transform ld = ui.loadMapPanel.transform;
            LoadMapList maps = ui.loadMapPanel.AddComponent<LoadMapList>();
            // The toggle group sits on the Content object, apart from the mapOptionButton prefab,
            // which is built with no parent.
            maps.content = Obj("Content", ld, typeof(RectTransform)).GetComponent<RectTransform>();
            maps.toggleGroup = maps.content.gameObject.AddComponent<ToggleGroup>();
            maps.xPosition = 0f;
            maps.startingYPosition = -20f;
            maps.buttonHeight = 40f;
            maps.mapOptionButton = Prefab(Toggle("MapOption", null).gameObject);
            ui.loadPreviewImage = RawImage("LoadPreviewImage", ld);
            ui.loadMapName = Text("LoadMapName", ld);
            ui.loadMapAuthor = Text("LoadMapAuthor", ld);
            ui.loadMapDescription = Text("LoadMapDescription", ld);
            // Confirming a load goes to the LoadMapList itself, unlike the other buttons here,
            // which all target the UI manager.
            Button("ConfirmLoad", ld, maps, "ConfirmButton");
            Button("CancelLoad", ld, ui, "CancelLoadMap");

            ui.newMapPanel = Panel("NewMapPanel", c);
            Transform nm = ui.newMapPanel.transform;
            // Width and height each pair an input field with a slider.
            ui.widthValueLabel = Input("WidthValue", nm);
            ui.widthSlider = Slider("WidthSlider", nm);
            ui.heightValueLabel = Input("HeightValue", nm);
            ui.heightSlider = Slider("HeightSlider", nm);
            Button("Create", nm, ui, "CreateNewMap");
            Button("CancelNewMap", nm, ui, "CancelNewMap");

            ui.mapPreviewImagePanel = Panel("MapPreviewImagePanel", c);
            Transform pv = ui.mapPreviewImagePanel.transform;
            // Four border RectTransforms are kept on the manager.
            ui.topBorder = Panel("TopBorder", pv).GetComponent<RectTransform>();
            ui.bottomBorder = Panel("BottomBorder", pv).GetComponent<RectTransform>();
            ui.leftBorder = Panel("LeftBorder", pv).GetComponent<RectTransform>();
            ui.rightBorder = Panel("RightBorder", pv).GetComponent<RectTransform>();
            Text("PreviewHint", pv, "Press Space to take the preview image");

            // The settings button hangs directly on the canvas, outside every panel, and the
            // manager keeps its GameObject rather than the Button.
            ui.settingsButton = Button("Settings", c, ui, "Settings").gameObject;

            ui.controlsPanel = Panel("ControlsPanel", c, false);
            Text("ControlsText", ui.controlsPanel.transform, "See README.md for the editor's keys");
            Button("CloseControls", ui.controlsPanel.transform, ui, "HideControls");
        }

        /// <summary>
        /// Adds the toggle to the group and wires onValueChanged to the named method on target as a
        /// persistent listener.
        /// </summary>
        static Toggle ModeToggle(string name, Transform parent, ToggleGroup group, Object target, string method)
        {
            Toggle t = Toggle(name, parent, group);
            t.onValueChanged.AddPersistentListener(target, method);
            return t;
        }

        static ObjectIcon ObjectIconPrefab()
        {
            // Built with no parent; the icon reuses the button's own Image and its first child
            // Text, and a click calls IconClicked on that icon.
            Button b = Button("ObjectIcon", null);
            ObjectIcon icon = b.gameObject.AddComponent<ObjectIcon>();
            icon.icon = b.GetComponent<Image>();
            icon.label = b.GetComponentInChildren<Text>();
            b.onClick.AddPersistentListener(icon, "IconClicked");
            return Prefab(icon);
        }
    }
}
