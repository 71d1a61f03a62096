// The scenes the start can build, by the names the game loads them with.
using UnityEngine;

namespace Example
{
    public static class Scenes
    {
        public static readonly string[] Names = { "SME_MapEditor", "SME_MapEditor2D", "SME_MainMenu", "SME_PlayScene", "SME_MainMenu2D", "SME_PlayScene2D", "Game" };

        public static void RegisterAll()
        {
            Host.RegisterScene("SME_MapEditor", MapEditorScene.Build);
            Host.RegisterScene("SME_MapEditor2D", MapEditor2DScene.Build);
            Host.RegisterScene("SME_MainMenu", MenuScenes.MainMenu);
            Host.RegisterScene("SME_PlayScene", MenuScenes.PlayScene);
            Host.RegisterScene("SME_MainMenu2D", MenuScenes.MainMenu2D);
            Host.RegisterScene("SME_PlayScene2D", MenuScenes.PlayScene2D);
            Host.RegisterScene("Game", GameScene.Build);
            Host.Build(RegisterResources);
        }

        // The prefabs a build holds under Resources, registered once, so every scene lists the same pieces
        // whichever scene came first.
        static void RegisterResources()
        {
            MapEditorScene.Pieces();
            MenuScenes.Props();
            MapEditor2DScene.Pieces();
            MenuScenes.SamplePieces2D();
            GameScene.LevelPieces();
        }
    }
}
