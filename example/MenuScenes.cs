// SME_MainMenu, SME_PlayScene and their 2D twins as their scene files hold them: the editor hub with a
// map manager and the editors' prefab group (so maps saved by the editors load), and the menu or play UI
// wired to MainMenu(2D) / PlayScene. Also the pieces that react to play mode and the sample players.
using System;
using SME;
using UnityEngine;
using UnitySampleAssets._2D;
using static Example.Build;

namespace Example
{
    public static class MenuScenes
    {
        public static void MainMenu() { Hub3D(); Menu(typeof(SME.MainMenu)); }
        public static void MainMenu2D() { Hub2D(); Menu(typeof(SME.MainMenu2D)); }

        public static void PlayScene()
        {
            Hub3D();
            GameObject cam = Obj("Main Camera", null, typeof(Camera));
            cam.tag = "MainCamera";
            cam.transform.position = new Vector3(0f, 10f, -10f);
            cam.transform.eulerAngles = new Vector3(45f, 0f, 0f);
            Play();
        }

        public static void PlayScene2D() { Hub2D(); Play(); }

        // The maps are read as the editors read them: from Resources, not the build directory.
        static void Hub3D() { Hub<MapManager, SimpleObjectPlacementController>(MapEditorScene.PieceGroup()).mapManager.loadMapsFromBuildDirectory = false; }
        static void Hub2D() { Hub<MapManager2D, SimpleObjectPlacementController2D>(Group(MapEditor2DScene.PrefabGroupName)).mapManager.loadMapsFromBuildDirectory = false; }

        static void Menu(Type type)
        {
            GameObject canvas = Obj("Canvas", null, typeof(RectTransform));
            Component menu = canvas.AddComponent(type);
            GameObject main = Panel("MainMenuPanel", canvas.transform);
            GameObject selector = Panel("MapSelectionMenu", canvas.transform, false);
            Set(menu, "mainMenu", main);
            Set(menu, "mapSelectionMenu", selector);
            Set(menu, "mapText", Text("MapText", selector.transform));
            foreach (string m in new[] { "MapEditor", "MapSelector" }) Button(m, main.transform, menu, m);
            foreach (string m in new[] { "PreviousMap", "NextMap", "PlayMap", "CancelMapSelector" }) Button(m, selector.transform, menu, m);
            EventSystem();
        }

        static void Play()
        {
            GameObject canvas = Obj("Canvas", null, typeof(RectTransform));
            SME.PlayScene play = canvas.AddComponent<SME.PlayScene>();
            play.loadingScreen = Panel("LoadingScreen", canvas.transform);
            play.pausePanel = Panel("PausePanel", canvas.transform, false);
            Button("Resume", play.pausePanel.transform, play, "Resume");
            Button("MainMenu", play.pausePanel.transform, play, "MainMenu");
            EventSystem();
        }

        /// <summary>Blank pieces that react to play mode, registered under Resources/Props.</summary>
        internal static void Props()
        {
            GameObject lamp = Prop("Lamp", typeof(ToggleChildren));
            Obj("Light", lamp.transform).SetActive(false);
            GameObject marker = Prop("Marker");
            Obj("EditIcon", marker.transform, typeof(BillboardObject));
            GameObject sign = Obj("Sign", marker.transform, typeof(BillboardObject));
            sign.transform.localPosition = new Vector3(0f, 1f, 0f);
            sign.GetComponent<BillboardObject>().onlyShowInEditMode = false;
            Prop("Zone", typeof(ObstructionRenderer)).GetComponent<ObstructionRenderer>().isActiveInPlayMode = true;
            Prop("Fence", typeof(ObstructionRenderer));
        }

        static GameObject Prop(string name, params Type[] components)
        {
            GameObject piece = Obj(name, null, typeof(MeshRenderer), typeof(Obstruction));
            foreach (Type t in components) piece.AddComponent(t);
            Host.RegisterResource("Props/" + name, Prefab(piece));
            return piece;
        }

        /// <summary>
        /// Blank 2D pieces for play, registered under Resources/Tiles: a wall
        /// on "BlockingLayer" with a collider of its own besides Obstruction2D's (MapManager2D drops one on load),
        /// the stepping player with its camera, and the platformer.
        /// </summary>
        internal static void SamplePieces2D()
        {
            GameObject wall = Obj("Wall", null, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Obstruction2D));
            wall.layer = LayerMask.NameToLayer("BlockingLayer");
            GameObject player = Obj("Player", null, typeof(SpriteRenderer), typeof(Obstruction2D));
            player.AddComponent<Player2DExample>().blockingLayer = LayerMask.GetMask("BlockingLayer");
            Camera cam = Obj("PlayerCamera", player.transform, typeof(Camera)).GetComponent<Camera>();
            cam.orthographic = true;
            cam.transform.localPosition = new Vector3(0f, 0f, -10f);
            GameObject hero = Obj("Hero", null, typeof(SpriteRenderer), typeof(Obstruction2D), typeof(Platformer2DUserControl));
            foreach (GameObject g in new[] { wall, player, hero }) Host.RegisterResource(MapEditor2DScene.PrefabGroupName + "/" + g.name, Prefab(g));
        }
    }
}
