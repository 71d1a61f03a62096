// The scenes the start can build, by the names the game loads them with.
using UnityEngine;

namespace Example
{
    public static class Scenes
    {
        public static readonly string[] Names = { "SME_MapEditor" };

        public static void RegisterAll()
        {
            Host.RegisterScene("SME_MapEditor", MapEditorScene.Build);
        }
    }
}
