// SME_MapEditor2D as its scene file holds it: the editor hub with the 2D map manager and placement
// controller, the orthographic camera with its gizmo camera, the same UI panels as SME_MapEditor wired
// to MapEditorUIManager2D, and one prefab group of blank 2D pieces.
using SME;
using UnityEngine;
using static Example.Build;

namespace Example
{
    public static class MapEditor2DScene
    {
        public const string PrefabGroupName = "Tiles";

        public static void Build()
        {
            // The advanced controller is the only one there is (3D), so the settings offer no AdvancedMode
            // and it needs no gizmos.
            SnappyMapEditor editor = Hub<MapManager2D, SimpleObjectPlacementController2D>(Group(PrefabGroupName));
            editor.gameObject.AddComponent<InputManager>();

            GameObject grid = Obj("Grid2D", null, typeof(SpriteRenderer), typeof(Grid2D));
            editor.mapManager.gridPrefab = Prefab(grid);
            editor.mapManager.loadMapsFromBuildDirectory = false;
            editor.prefabManager.missingIcon = Blank(64, 64, "MissingIcon");

            GameObject cam = Obj("Main Camera", null, typeof(Camera));
            cam.tag = "MainCamera";
            cam.transform.position = new Vector3(0f, 0f, -10f);
            cam.GetComponent<Camera>().orthographic = true;
            Camera gizmo = Obj("Gizmo Camera", cam.transform, typeof(Camera)).GetComponent<Camera>();
            gizmo.orthographic = true;
            cam.AddComponent<MapEditorCamera2D>().gizmoCamera = gizmo;

            EventSystem();
            MapEditorScene.BuildUI<MapEditorUIManager2D>(advancedPlacement: false);
        }

        /// <summary>The pieces of the "Tiles" group (the 2D menu and play scene use the same group).</summary>
        internal static void Pieces()
        {
            Piece("Square", 1, 1);
            Piece("Long", 2, 1);
            Piece("Tall", 1, 2);
        }

        /// <summary>A blank 2D piece of the given grid size, registered under Resources/Tiles as its prefab file.</summary>
        static void Piece(string name, int x, int y)
        {
            GameObject piece = Obj(name, null, typeof(SpriteRenderer));
            Obstruction2D o = piece.AddComponent<Obstruction2D>();
            Set(o, "sizeX", x);
            Set(o, "sizeY", y);
            Host.RegisterResource(PrefabGroupName + "/" + name, Prefab(piece));
        }
    }
}
