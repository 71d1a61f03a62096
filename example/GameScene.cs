// Game, the game's scene as its scene file holds it: MultiplayerHandler with the menu screens, the
// update screen with GameUpdater, LevelController with the level screen and splashes, GameManager,
// GUIManager, AdMobInterstitial, the map manager with the level pieces, the level starts and the
// player and peer prefabs (blank art).
using MoreMountains.CorgiEngine;
using ProgressBar;
using SME;
using UnityEngine;
using UnityEngine.UI;
using static Example.Build;

namespace Example
{
    public static class GameScene
    {
        public const string PiecesGroup = "Level";

        public static void Build()
        {
            Hub<MapManager2D, SimpleObjectPlacementController2D>(Group(PiecesGroup));

            Obj("GameManager", null, typeof(GameManager));
            Obj("AdMobInterstitial", null, typeof(AdMobInterstitial));
            Obj("LevelStart0").transform.position = new Vector3(-2f, 1f, 0f);
            Obj("LevelStart1").transform.position = new Vector3(2f, 1f, 0f);

            GameObject canvas = Obj("Canvas", null, typeof(RectTransform));
            Transform c = canvas.transform;
            MultiplayerHandler handler = Obj("MultiplayerHandler", null, typeof(AudioSource)).AddComponent<MultiplayerHandler>();
            handler.DeadSound = new AudioClip { name = "Dead" };
            handler.LevelFailedSound = new AudioClip { name = "LevelFailed" };
            handler.LevelSuccessSound = new AudioClip { name = "LevelSuccess" };
            handler.PlayerPrefabs = new[] { Character("Fireboy", false), Character("Watergirl", false) };
            handler.PeerPrefabs = new[] { Character("FireboyPeer", true), Character("WatergirlPeer", true) };

            handler.MainMenu = Panel("MainMenu", c);
            handler.PlaySingleButton = Button("PlaySingle", handler.MainMenu.transform);
            handler.PlayButton = Button("Play", handler.MainMenu.transform);
            Button("RateUs", handler.MainMenu.transform, handler, "OpenRateUs");
            Button("Leaderboards", handler.MainMenu.transform, handler, "OpenLeaderboards");

            handler.UpdateScreen = Panel("UpdateScreen", c);
            handler.UpdateScreen.AddComponent<GameUpdater>().progressBar = Obj("ProgressBar", handler.UpdateScreen.transform).AddComponent<ProgressRadialBehaviour>();
            handler.SlowConnectionScreen = Panel("SlowConnectionScreen", c);
            handler.SearchingPeerScreen = Panel("SearchingPeerScreen", c, false);
            handler.ArrowGroup = Panel("ArrowGroup", c, false);
            handler.ButtonGroup = Panel("ButtonGroup", c, false);
            handler.SwitchCharacterButton = Button("SwitchCharacter", c, handler, "SwitchCharacterPressed");
            handler.SwitchCharacterButton.gameObject.SetActive(false);
            handler.SwitchCharacterFireboy = Art("SwitchFireboy");
            handler.SwitchCharacterWatergirl = Art("SwitchWatergirl");
            handler.ScoreLabel = Text("ScoreLabel", c);
            handler.PeerNameLabel = Text("PeerNameLabel", c);

            LevelController levels = canvas.AddComponent<LevelController>();
            handler.LevelScreen = Panel("LevelScreen", c);
            levels.LevelItemsParent = Obj("LevelItems", handler.LevelScreen.transform, typeof(RectTransform)).transform;
            Button item = Button("LevelButton", null);
            LevelButton levelButton = item.gameObject.AddComponent<LevelButton>();
            levelButton.Text = item.GetComponentInChildren<Text>();
            levelButton.ScoreText = Text("ScoreText", item.transform);
            levels.LevelButtonPrefab = Prefab(item.gameObject);

            levels.LoadingScreen = Panel("LoadingScreen", c, false);
            levels.LoadingLevelIndicator = Panel("LoadingLevelIndicator", levels.LoadingScreen.transform, false);
            levels.LoadingPeerDataIndicator = Panel("LoadingPeerDataIndicator", levels.LoadingScreen.transform, false);
            levels.WaitingForSyncIndicator = Panel("WaitingForSyncIndicator", levels.LoadingScreen.transform, false);
            levels.PlayerNameLabel = Text("PlayerNameLabel", c);
            levels.LevelScoreLabel = Text("LevelScoreLabel", c);

            levels.ContinueSplash = Splash("ContinueSplash", c, handler, "Continue", "Quit");
            Transform s = levels.ContinueSplash.transform;
            levels.PlayerOk = Panel("PlayerOk", s, false);
            levels.PlayerNotOk = Panel("PlayerNotOk", s, false);
            levels.PeerOk = Panel("PeerOk", s, false);
            levels.PeerNotOk = Panel("PeerNotOk", s, false);
            levels.NextLevelLoading = Panel("NextLevelLoading", s, false);
            levels.RestartSplash = Splash("RestartSplash", c, handler, "Restart", "GiveUp");
            s = levels.RestartSplash.transform;
            levels.PlayerRestartOk = Panel("PlayerRestartOk", s, false);
            levels.PlayerRestartNotOk = Panel("PlayerRestartNotOk", s, false);
            levels.PeerRestartOk = Panel("PeerRestartOk", s, false);
            levels.PeerRestartNotOk = Panel("PeerRestartNotOk", s, false);
            levels.RestartLoading = Panel("RestartLoading", s, false);
            levels.GameCompleteSplash = Panel("GameCompleteSplash", c, false);
            Button("BackToMenu", levels.GameCompleteSplash.transform, handler, "DisconnectFromGame");

            // The scene was saved with the pause screen open; MultiplayerHandler.Awake closes it.
            canvas.AddComponent<GUIManager>().PauseScreen = Panel("PauseScreen", c);
        }

        /// <summary>A splash whose two buttons vote yes and no (PlayerVote), and a button back to the main menu.</summary>
        static GameObject Splash(string name, Transform parent, MultiplayerHandler handler, string yes, string no)
        {
            GameObject splash = Panel(name, parent, false);
            Button(yes, splash.transform).onClick.AddPersistentListener(handler, "PlayerVote", "True");
            Button(no, splash.transform).onClick.AddPersistentListener(handler, "PlayerVote", "False");
            // Alone a "no" vote stays pending (PlayerVote); this button leaves for the main menu.
            Button("BackToMenu", splash.transform, handler, "DisconnectFromGame");
            return splash;
        }

        /// <summary>A character prefab: the player's (CorgiController) or the peer's copy, with Head and Body.</summary>
        static GameObject Character(string name, bool peer)
        {
            GameObject g = Obj(name, null, typeof(Rigidbody2D), typeof(BoxCollider2D));
            if (peer) g.AddComponent<CorgiControllerMultiplayer>();
            else { g.AddComponent<CorgiController>(); g.AddComponent<CharacterBehavior>(); }
            Obj("Head", g.transform, typeof(SpriteRenderer));
            Obj("Body", g.transform, typeof(SpriteRenderer));
            return Prefab(g);
        }

        // The pieces the level maps are made of, registered under Resources/Level as their prefab
        // files. The map loader drops a piece's own collider, so the working parts are its children.
        internal static void LevelPieces()
        {
            Piece("FireboyStart", "Levelstart_Fireboy");
            Piece("WatergirlStart", "Levelstart_Watergirl");
            Piece("Floor", "Ground").AddComponent<BoxCollider2D>().size = new Vector2(4f, 1f);
            foreach (string color in new[] { "Red", "Blue" })
            {
                // A lever opens the door of its colour (its open place: Door_<colour>_Active); the level
                // is done when both gates are open.
                GameObject lever = Piece(color + "Lever", "Lever_" + color);
                lever.AddComponent<BoxCollider2D>().isTrigger = true;
                Animation animation = lever.AddComponent<Animation>();
                animation.AddClip(new AnimationClip { name = "Pushed" }, "Pushed");
                animation.AddClip(new AnimationClip { name = "UnPushed" }, "UnPushed");
                lever.AddComponent<PushoverController>();

                GameObject door = Piece(color + "Door", "Door_" + color);
                door.AddComponent<BoxCollider2D>().size = new Vector2(1f, 2f);
                TriggerableBlockController block = door.AddComponent<TriggerableBlockController>();
                block.activeSprite = Art("DoorOpen");
                block.passiveSprite = Art("DoorShut");
                Obj("Sprite", door.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().sprite = block.passiveSprite;
                Obj("Door_" + color + "_Active", door.transform.parent).transform.localPosition = new Vector3(0f, 2f, 0f);

                Piece(color + "Gate", "Gate_" + color).AddComponent<BoxCollider2D>().isTrigger = true;
            }
        }

        static Sprite Art(string name) { Sprite s = Sprite.Create(Blank(), new Rect(0, 0, 8, 8), Vector2.zero); s.name = name; return s; }

        /// <summary>A piece prefab holding one working part; returns the part.</summary>
        static GameObject Piece(string name, string part)
        {
            GameObject piece = Obj(name);
            Host.RegisterResource(PiecesGroup + "/" + name, Prefab(piece));
            return Obj(part, piece.transform);
        }
    }
}
