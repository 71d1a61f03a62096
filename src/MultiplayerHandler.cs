/*
 * Runs a two-player cooperative platformer session in one persistent object: it drives the menus,
 * loads levels, spawns the local character and a remote mirror of the partner, scores the run and
 * syncs play over Photon events. In multiplayer, PlayLevel joins or creates a room, FixedUpdate
 * waits for a second player, the level loads, and the master client picks characters. Both sides
 * then trade Ready messages until Update starts the level. Gates, deaths, finishes and continue or
 * restart votes move through shared flags, which Update checks each frame. Single player takes the
 * same path offline, with no matchmaking and votes that settle at once.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Singleton that owns all session state; most flags below are set by incoming network messages or
/// other game objects and are acted on in Update.
/// </summary>
public class MultiplayerHandler : PersistentSingleton<MultiplayerHandler>
{
    public const string GameVersion = "1.2.6";

    public AudioClip DeadSound;

    public AudioClip LevelFailedSound;

    public AudioClip LevelSuccessSound;

    public GameObject MainMenu;

    public GameObject UpdateScreen;

    public GameObject LevelScreen;

    public GameObject SlowConnectionScreen;

    public GameObject SearchingPeerScreen;

    /// <summary>
    /// Level entries indexed by currentLevel; each supplies levelName for loading, isCompleted for
    /// GetLastLevel and score for totalScore.
    /// </summary>
    public List<string> LevelFiles;

    public List<LevelData> UserGameData;

    /// <summary>
    /// Index of the first level not yet completed, or -1 when every entry is completed or the list
    /// is empty, because it comes from FindIndex.
    /// </summary>
    public int playerLastLevel;

    public Button PlayButton;

    public Button PlaySingleButton;

    public Button SwitchCharacterButton;

    public Sprite SwitchCharacterFireboy;

    public Sprite SwitchCharacterWatergirl;

    public GameObject ArrowGroup;

    public GameObject ButtonGroup;

    /// <summary>
    /// Indexed by character number 0 or 1; the peer gets the other entry, (myCharacter + 1) % 2.
    /// </summary>
    public GameObject[] PlayerPrefabs;

    public GameObject[] PeerPrefabs;

    public CorgiController ThisPlayer;

    /// <summary>
    /// Remote character driven only by received Data messages; its Rigidbody2D is removed each time
    /// it is spawned, so physics doesn't move it.
    /// </summary>
    public CorgiControllerMultiplayer Peer;

    /// <summary>
    /// A single reused Data message whose fields ThisPlayer_Tick overwrites before each send.
    /// </summary>
    public PeerMessage messageToSend;

    /// <summary>
    /// Sender timestamp of the newest Data message applied; older ones are dropped, and
    /// ClearLevelStuff resets it to 0.
    /// </summary>
    private float lastReceivedDataTime;

    public Text PeerNameLabel;

    public Text ScoreLabel;

    private Transform levelStart0;

    private Transform levelStart1;

    private Vector3 levelStartPosition0;

    private Vector3 levelStartPosition1;

    public int currentLevel;

    /// <summary>
    /// 0 or 1; picks both the local prefab and the LevelStart marker named "LevelStart" +
    /// myCharacter.
    /// </summary>
    public int myCharacter;

    private bool _isSinglePlayer;

    /// <summary>
    /// Ready handshake flags; Update starts the level only when waitingForReady, iAmReady and
    /// peerReady are all true.
    /// </summary>
    public bool iAmReady;

    public bool peerReady;

    public bool waitingForReady;

    public bool isConnected;

    public bool hasLevelStarted;

    /// <summary>
    /// Counts player ticks so that position data goes out on every third tick, not every tick.
    /// </summary>
    private int waitCount;

    /// <summary>
    /// Set elsewhere when each exit gate opens; Update finishes the level once both are true.
    /// </summary>
    public bool RedGateOpened;

    public bool BlueGateOpened;

    public bool IAmFinished;

    public bool PeerFinished;

    /// <summary>
    /// Starts at 100 per level, drops over time in Update and gains 100 on finishing; nothing here
    /// keeps it from going below zero.
    /// </summary>
    public int currentScore;

    public int totalScore;

    private bool countTime;

    private float passedTime;

    /// <summary>
    /// Tracks which character the single-player switch button currently shows; reset to true by
    /// PlayLevel.
    /// </summary>
    private bool _isCurrentFireboy = true;

    private string TempUserName = "Guest9124";

    private bool searchingForPeer;

    private bool peerFound;

    private PhotonPlayer peer;

    private PhotonHelper PhotonHelper;

    public bool waitingForRestart;

    public bool waitingForNextLevel;

    /// <summary>
    /// Vote state for the continue and restart prompts; the peer's half is filled in by Result
    /// messages.
    /// </summary>
    private bool hasPlayerVoted;

    private bool hasPeerVoted;

    private bool playerVote;

    private bool peerVote;

    /// <summary>
    /// Uses the platform's social user name once authenticated, otherwise the generated guest name.
    /// </summary>
    private string LocalUserName {
        get {
            if (Social.localUser.authenticated) {
                return Social.localUser.userName;
            }
            return this.TempUserName;
        }
        set {
            this.TempUserName = value;
        }
    }

    private void Awake()
    {
        base.Awake();
        // Random.Range with int arguments excludes the upper bound, so names run from Guest5000 to
        // Guest8999.
        TempUserName = "Guest" + Random.Range(5000, 9000);
        PhotonNetwork.playerName = TempUserName;
        // Creates the network helper and subscribes to incoming events before any button can start
        // a match.
        GameCenterInitActions();
        UpdateScreen.SetActive(true);
        MainMenu.SetActive(true);
        LevelScreen.SetActive(false);
        SlowConnectionScreen.SetActive(false);
        if (GUIManager.Instance.PauseScreen.activeInHierarchy) {
            GUIManager.Instance.SetPause(false);
        }
        // The start transforms and their first positions are cached once; LevelLoadComplete moves
        // them to the level's own start markers, and ClearLevel puts them back.
        levelStart0 = GameObject.Find("LevelStart0").transform;
        levelStart1 = GameObject.Find("LevelStart1").transform;
        levelStartPosition0 = levelStart0.position;
        levelStartPosition1 = levelStart1.position;
        // Must follow the position caching above, because ClearLevel moves the start markers back
        // to those cached positions before respawning the player.
        ClearLevel();
        PlayButton.onClick.AddListener(PlayButtonPressed);
        PlaySingleButton.onClick.AddListener(PlaySingleButtonPressed);
        messageToSend = new PeerMessage(PeerMessageType.Data);
        GoogleAnalytics.StartTracking();
        GoogleAnalytics.Client.SendScreenHit("MainMenu");
        if (SceneManager.GetActiveScene().name == "Playground") {
            ResetPlayer();
        }
    }

    /// <summary>
    /// CountTime and DontCountTime toggle the score countdown that Update runs.
    /// </summary>
    public void CountTime()
    {
        countTime = true;
    }

    public void DontCountTime()
    {
        countTime = false;
    }
    /// <summary>
    /// Restores the default start markers, destroys the level, resets all per-level flags, then
    /// respawns the local player and freezes it; StopPlayer needs the ThisPlayer that ResetPlayer
    /// has just created.
    /// </summary>
    private void ClearLevel()
    {
        GameObject.Find("LevelStart0").transform.position = levelStartPosition0;
        GameObject.Find("LevelStart1").transform.position = levelStartPosition1;
        LevelController.Instance.DestroyLevel();
        ClearLevelStuff();
        ResetPlayer();
        StopPlayer();
    }
    /// <summary>
    /// Polls for matchmaking; once the joined room holds two players, the search screen closes and
    /// the match starts, so HandleActionMatchStarted runs once per search.
    /// </summary>
    private void FixedUpdate()
    {
        if (searchingForPeer) {
            SearchingPeerScreen.SetActive(true);
            if (PhotonNetwork.room != null && PhotonNetwork.room.playerCount == 2) {
                searchingForPeer = false;
                peerFound = true;
                SearchingPeerScreen.SetActive(false);
                HandleActionMatchStarted();
            }
        }
    }

    private void OnCreatedRoom()
    {
    }

    /// <summary>
    /// Takes as the peer whichever listed player has a different ID from the local one; in a
    /// two-player room that is the partner.
    /// </summary>
    private void OnJoinedRoom()
    {
        if (PhotonNetwork.room != null) {
            foreach (PhotonPlayer photonPlayer in PhotonNetwork.playerList) {
                if (photonPlayer.ID != PhotonNetwork.player.ID) {
                    peer = photonPlayer;
                }
            }
        }
    }

    /// <summary>
    /// When no open room can be joined, a new room is created for the chosen level, and FixedUpdate
    /// then waits for a second player to join it.
    /// </summary>
    private void OnPhotonRandomJoinFailed()
    {
        PhotonHelper.CreateRoom(currentLevel);
    }

    public void OnPhotonPlayerConnected(PhotonPlayer player)
    {
        peer = player;
    }

    public void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        peer = null;
        PeerDisconnected();
    }

    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.P)) {
            UnityEngine.Time.timeScale = 0f;
        } 
        // Both sides have confirmed readiness: the handshake flags clear, the peer name is shown
        // and the countdown starts.
        if (waitingForReady && iAmReady && peerReady) {
            waitingForReady = false;
            iAmReady = false;
            peerReady = false;
            hasLevelStarted = true;
            countTime = true;
            PeerNameLabel.text = peer.name;
            LevelController.Instance.ResetSplashes();
            GoogleAnalytics.Client.SendScreenHit((_isSinglePlayer ? "SP" : "MP") + " | Playing Level - " + (currentLevel + 1));
        }
        // Multiplayer loses one point per full second and single player one point per two seconds;
        // passedTime resets to 0 rather than carrying over, so the leftover fraction of a frame is
        // dropped. For example, 45 seconds in multiplayer leave 100 − 45 = 55 points.
        if (countTime) {
            passedTime += UnityEngine.Time.deltaTime;
            if (_isSinglePlayer) {
                if (passedTime >= 2f) {
                    currentScore--;
                    passedTime = 0f;
                }
            } else if (passedTime >= 1f) {
                currentScore--;
                passedTime = 0f;
            }
        }
        ScoreLabel.text = currentScore.ToString();
        // In multiplayer, opening both gates only marks the local side finished and tells the
        // peer; the level completes when the peer's LevelFinished message also arrives.
        if (RedGateOpened && BlueGateOpened) {
            RedGateOpened = false;
            BlueGateOpened = false;
            if (!_isSinglePlayer) {
                IAmFinished = true;
                SendLevelFinished();
            } else {
                LevelFinished();
            }
        }
        if (IAmFinished && PeerFinished) {
            IAmFinished = false;
            PeerFinished = false;
            LevelFinished();
        }
        // Shows each side's continue vote as it arrives. When both have voted, the next level
        // loads only if both said yes; any no drops the session back to the menu.
        if (waitingForNextLevel) {
            if (!_isSinglePlayer) {
                if (hasPlayerVoted) {
                    LevelController.Instance.PlayerOk.SetActive(playerVote);
                    LevelController.Instance.PlayerNotOk.SetActive(!playerVote);
                }
                if (hasPeerVoted) {
                    LevelController.Instance.PeerOk.SetActive(peerVote);
                    LevelController.Instance.PeerNotOk.SetActive(!peerVote);
                }
            }
            if (hasPeerVoted && hasPlayerVoted ) {
                if (peerVote && playerVote) {
                    StartCoroutine("NextLevelCo");
                } else {
                    DisconnectFromGame();
                }
                // Clears both waiting flags, so each vote round resolves only once.
                ResetVoteFlags();
            }
        }
        // The restart prompt follows the same voting rule as the continue prompt above.
        if (waitingForRestart) {
            if (!_isSinglePlayer) {
                if (hasPlayerVoted) {
                    LevelController.Instance.PlayerRestartOk.SetActive(playerVote);
                    LevelController.Instance.PlayerRestartNotOk.SetActive(!playerVote);
                }
                if (hasPeerVoted) {
                    LevelController.Instance.PeerRestartOk.SetActive(peerVote);
                    LevelController.Instance.PeerRestartNotOk.SetActive(!peerVote);
                }
            }
            if (hasPeerVoted && hasPlayerVoted) {
                if (peerVote && playerVote) {
                    StartCoroutine("RestartLevelCo");
                } else {
                    DisconnectFromGame();
                }
                ResetVoteFlags();
            }
        }
    }

    public void ResetVoteFlags()
    {
        waitingForRestart = false;
        waitingForNextLevel = false;
        hasPlayerVoted = false;
        hasPeerVoted = false;
        playerVote = false;
        peerVote = false;
    }

    /// <summary>
    /// In multiplayer the local vote is stored and sent as byte 1 for yes or 0 for no. In single
    /// player only a yes counts, and it fills in both votes so Update resolves at once; a no leaves
    /// the prompt waiting.
    /// </summary>
    public void PlayerVote(bool vote)
    {
        if (!_isSinglePlayer) {
            hasPlayerVoted = true;
            playerVote = vote;
            SendVote(vote ? (byte)1 : (byte)0);
        } else {
            if (vote) {
                hasPlayerVoted = true;
                hasPeerVoted = true;
                playerVote = true;
                peerVote = true;
            }
        }
    }
    /// <summary>
    /// Replaces both characters at the start markers chosen by myCharacter. With myCharacter 1, the
    /// player spawns at LevelStart1 and the peer at LevelStart0 using PeerPrefabs[0].
    /// </summary>
    public void ResetPlayer()
    {
        if (ThisPlayer != null) {
            Destroy(ThisPlayer.gameObject);
        }
        GameObject playerStart = GameObject.Find("LevelStart" + myCharacter);
        GameObject peerStart = GameObject.Find("LevelStart" + (myCharacter + 1) % 2);
        ThisPlayer = Instantiate(PlayerPrefabs[myCharacter], playerStart.transform.position, playerStart.transform.rotation).GetComponent<CorgiController>();
        // Each new player instance needs its Tick handler so that its position keeps being sent to
        // the peer.
        ThisPlayer.Tick += ThisPlayer_Tick;
        GameManager.Instance.Player = ThisPlayer.gameObject.GetComponent<CharacterBehavior>();
        if (Peer != null) {
            Destroy(Peer.gameObject);
        }
        Peer = Instantiate(PeerPrefabs[(myCharacter + 1) % 2], peerStart.transform.position, peerStart.transform.rotation).GetComponent<CorgiControllerMultiplayer>();
        Destroy(Peer.gameObject.GetComponent<Rigidbody2D>());
        // Marks the new peer as just updated, so it doesn't look stale before the first Data
        // message arrives.
        Peer.lastDataTime = UnityEngine.Time.time;
    }


    /// <summary>
    /// Freezes the local player: it has no gravity, its body is kinematic and its Head and Body
    /// children are hidden.
    /// </summary>
    private void StopPlayer()
    {
        ThisPlayer.Parameters.Gravity = 0f;
        ThisPlayer.GetComponent<Rigidbody2D>().isKinematic = true;
        ThisPlayer.gameObject.transform.Find("Head").gameObject.SetActive(false);
        ThisPlayer.gameObject.transform.Find("Body").gameObject.SetActive(false);
    }

    /// <summary>
    /// Undoes StopPlayer, with gravity set back to -15.
    /// </summary>
    private void StartPlayer()
    {
        ThisPlayer.Parameters.Gravity = -15f;
        ThisPlayer.GetComponent<Rigidbody2D>().isKinematic = false;
        ThisPlayer.gameObject.transform.Find("Head").gameObject.SetActive(true);
        ThisPlayer.gameObject.transform.Find("Body").gameObject.SetActive(true);
    }
    /// <summary>
    /// Sends a movement snapshot only while a level is running. waitCount makes the first send on
    /// the fourth tick and then every third tick: counts 0, 1, 2 pass and 3 sends.
    /// </summary>
    private void ThisPlayer_Tick(Vector3 position, Vector2 speed, float scaleX, CorgiControllerState state)
    {
        if (hasLevelStarted) {
            if (waitCount == 3) {
                waitCount = 0;
                messageToSend.peerSpeed = speed;
                messageToSend.peerPosition = position;
                messageToSend.isPeerGrounded = state.IsGrounded;
                messageToSend.peerScaleX = scaleX;
                // The sender's time lets the receiver drop packets that arrive out of order.
                messageToSend.Time = UnityEngine.Time.time;
                SendData(messageToSend);
            }
            waitCount++;
        }
    }

    /// <summary>
    /// Swaps the local character for prefab id at its current spot and tells the peer, which calls
    /// ReplacePeer. Destroy takes effect at the end of the frame, so the transform can still be
    /// read afterwards.
    /// </summary>
    private void ReplacePlayer(byte id)
    {
        Transform t = ThisPlayer.gameObject.transform;
        Destroy(ThisPlayer.gameObject);
        ThisPlayer = Instantiate(PlayerPrefabs[id], t.position, t.rotation).GetComponent<CorgiController>();
        ThisPlayer.Tick += ThisPlayer_Tick;
        GameManager.Instance.Player = ThisPlayer.gameObject.GetComponent<CharacterBehavior>();
        SendPlayerChange(id);
    }

    /// <summary>
    /// Respawns the peer as prefab id, always at LevelStart1 whatever character it was.
    /// </summary>
    private void ReplacePeer(byte id)
    {
        Debug.Log("Received id: " + id);
        Destroy(Peer.gameObject);
        Peer = Instantiate(PeerPrefabs[id], levelStart1.transform.position, levelStart1.transform.rotation).GetComponent<CorgiControllerMultiplayer>();
        Destroy(Peer.gameObject.GetComponent<Rigidbody2D>());
        Debug.Log("Generated Peer Name: " + Peer.name);
    }

    /// <summary>
    /// Respawns the player, marks it ready, shows the sync indicator and sends Ready; the level
    /// starts in Update once the peer's Ready is also in.
    /// </summary>
    private void IAmReady()
    {
        ResetPlayer();
        iAmReady = true;
        waitingForReady = true;
        LevelController.Instance.WaitingForSyncIndicator.SetActive(true);
        SendPlayerReady();
    }

    /// <summary>
    /// Multiplayer tells the peer first, then both sides play the death sound, then the failed
    /// sound one second later, and show the failure screen with both names. Single player passes
    /// empty names.
    /// </summary>
    public void IAmDead()
    {
        if (!_isSinglePlayer) {
            SendPlayerDead();
            GetComponent<AudioSource>().PlayOneShot(DeadSound);
            StartCoroutine(LevelFailedPlaySound());
            LevelController.Instance.LevelFailed(LocalUserName, peer.name);
        } else {
            GetComponent<AudioSource>().PlayOneShot(DeadSound);
            StartCoroutine(LevelFailedPlaySound());
            LevelController.Instance.LevelFailed(string.Empty, string.Empty);
        }
    }

    /// <summary>
    /// Runs when the peer reports its death, and shows the same failure screen as a local death
    /// without sending anything back.
    /// </summary>
    public void PeerHasDead()
    {
        GetComponent<AudioSource>().PlayOneShot(DeadSound);
        StartCoroutine(LevelFailedPlaySound());
        LevelController.Instance.LevelFailed(LocalUserName, peer.name);
    }

    private IEnumerator LevelFailedPlaySound()
    {
        yield return new WaitForSeconds(1f);
        GetComponent<AudioSource>().PlayOneShot(LevelFailedSound);
    }

    private IEnumerator LevelSuccessPlaySound()
    {
        yield return new WaitForSeconds(1f);
        GetComponent<AudioSource>().PlayOneShot(LevelSuccessSound);
    }

    public void PeerLevelFinished()
    {
        this.PeerFinished = true;
    }

    /// <summary>
    /// Answers the peer's readiness by becoming ready too, unless this side already is, so each
    /// side sends Ready only once per level.
    /// </summary>
    private void PeerReady()
    {
        peerReady = true;
        if (!iAmReady) {
            IAmReady();
        }
    }

    /// <summary>
    /// Tears down the whole match: it clears flags and the level, hides splash screens, shows the
    /// main menu, resets the ad fail counter and swaps in a new network helper for the next match.
    /// </summary>
    public void DisconnectFromGame()
    {
        isConnected = false;
        hasLevelStarted = false;
        waitingForReady = false;
        iAmReady = false;
        peerReady = false;
        ClearLevel();
        ResetVoteFlags();
        SearchingPeerScreen.SetActive(false);
        searchingForPeer = false;
        peerFound = false;
        LevelController.Instance.ContinueSplash.SetActive(false);
        LevelController.Instance.GameCompleteSplash.SetActive(false);
        LevelController.Instance.RestartSplash.SetActive(false);
        LevelController.Instance.LoadingScreen.SetActive(false);
        MainMenu.SetActive(true);
        AdMobInterstitial.Instance.failCount = 0;
        PhotonHelper.Disconnect();
        PhotonNetwork.offlineMode = false;
        PhotonHelper = new PhotonHelper();
    }

    /// <summary>
    /// Both a Photon disconnect callback and a Disconnected message lead here; the user is alerted,
    /// then the session ends.
    /// </summary>
    private void PeerDisconnected()
    {
        NPBinding.UI.ShowAlertDialogWithSingleButton("Connection Lost", "Other player has disconnected.", "Ok", null);
        DisconnectFromGame();
    }

    /// <summary>
    /// All Level-type messages carry a subtype plus one byte and go out reliably, because each one
    /// changes shared game state.
    /// </summary>
    private void SendPlayerChange(byte id)
    {
        PeerMessage message = new PeerMessage(PeerMessageType.Level);
        message.levelMessage = new LevelMessage(LevelMessageType.PlayerChange, id);
        SendData(message, true);
    }

    private void SendDetermineCharacter(byte character)
    {
        PeerMessage message = new PeerMessage(PeerMessageType.Level);
        message.levelMessage = new LevelMessage(LevelMessageType.Determine, character);
        SendData(message, true);
    }

    private void SendPlayerReady()
    {
        PeerMessage message = new PeerMessage(PeerMessageType.Level);
        message.levelMessage = new LevelMessage(LevelMessageType.Ready, 0);
        SendData(message, true);
    }

    private void SendPlayerDead()
    {
        PeerMessage message = new PeerMessage(PeerMessageType.Level);
        message.levelMessage = new LevelMessage(LevelMessageType.PlayerDead, 0);
        SendData(message, true);
    }

    private void SendLevelFinished()
    {
        PeerMessage message = new PeerMessage(PeerMessageType.Level);
        message.levelMessage = new LevelMessage(LevelMessageType.LevelFinished, 0);
        SendData(message, true);
    }

    private void SendVote(byte vote)
    {
        PeerMessage message = new PeerMessage(PeerMessageType.Level);
        message.levelMessage = new LevelMessage(LevelMessageType.Result, vote);
        SendData(message, true);
    }

    private void SendDisconnected()
    {
        PeerMessage message = new PeerMessage(PeerMessageType.Level);
        message.levelMessage = new LevelMessage(LevelMessageType.Disconnected, 0);
        SendData(message, true);
    }

    /// <summary>
    /// Shares a moved object's name and position; by default it goes unreliably, so the caller must
    /// ask for reliable delivery when a lost update matters.
    /// </summary>
    public void ObjectMoved(GameObject go, bool SendReliable = false)
    {
        PeerMessage message = new PeerMessage(PeerMessageType.Object);
        message.objectMessage = new MovingObjectMessage(go.name, go.transform.position);
        SendData(message, SendReliable);
    }

    /// <summary>
    /// Action messages carry a color or an object name as text for the peer's GameManager to apply.
    /// </summary>
    public void SendActivateObjectsWithColor(string color)
    {
        PeerMessage message = new PeerMessage(PeerMessageType.Action);
        message.actionMessage = new ActionMessage(ActionMessageType.ActivateObjectsWithColor, color);
        SendData(message, true);
    }

    public void SendDeactivateObjectsWithColor(string color)
    {
        PeerMessage message = new PeerMessage(PeerMessageType.Action);
        message.actionMessage = new ActionMessage(ActionMessageType.DeactivateObjectsWithColor, color);
        SendData(message, true);
    }

    public void SendGateOpened(string color)
    {
        PeerMessage message = new PeerMessage(PeerMessageType.Action);
        message.actionMessage = new ActionMessage(ActionMessageType.GateOpened, color);
        SendData(message, true);
    }

    public void SendGateClosed(string color)
    {
        PeerMessage message = new PeerMessage(PeerMessageType.Action);
        message.actionMessage = new ActionMessage(ActionMessageType.GateClosed, color);
        SendData(message, true);
    }
    public void SendCollectedDiamond(string gameobjectName)
    {
        PeerMessage message = new PeerMessage(PeerMessageType.Action);
        message.actionMessage = new ActionMessage(ActionMessageType.CollectedDiamond, gameobjectName);
        SendData(message, true);
    }

    /// <summary>
    /// Takes the other character from the master's pick (0 becomes 1, 1 becomes 0), then starts the
    /// Ready handshake.
    /// </summary>
    private void PeerDeterminedCharacter(byte character)
    {
        myCharacter = (character + 1) % 2;
        IAmReady();
    }


    /// <summary>
    /// Only the master client picks and announces a character; the other client sets 1 for now, and
    /// that value is replaced when the Determine message arrives.
    /// </summary>
    private void DetermineMyCharacter()
    {
        if (PhotonNetwork.room.masterClientId == PhotonNetwork.player.ID) {
            // With int arguments, Random.Range excludes its maximum.
            myCharacter = Random.Range(0, 1);
            SendDetermineCharacter((byte)myCharacter);
        } else {
            myCharacter = 1;
        }
    }

    /// <summary>
    /// Lowercase hex with two digits per byte: {0x0A, 0xFF} gives "0aff", and an empty array gives
    /// an empty string.
    /// </summary>
    public static string ByteArrayToString(byte[] ba)
    {
        StringBuilder hex = new StringBuilder(ba.Length * 2);
        foreach (byte b in ba) {
            hex.AppendFormat("{0:x2}", b);
        }
        return hex.ToString();
    }



    /// <summary>
    /// Sends happen only while isConnected, which HandleActionMatchStarted sets and
    /// DisconnectFromGame clears. Every message uses event code 0 and carries the serialized
    /// PeerMessage bytes that HandleActionDataReceived reads back.
    /// </summary>
    private void SendData(PeerMessage message, bool isReliable = false)
    {
        if (isConnected) {
            PhotonNetwork.RaiseEvent(0, message.Serialize(), isReliable, RaiseEventOptions.Default);
        }
    }

    /// <summary>
    /// Shows the restart loader for one second, then reloads the current level.
    /// </summary>
    public IEnumerator RestartLevelCo()
    {
        LevelController.Instance.RestartLoading.SetActive(true);
        yield return new WaitForSeconds(1f);
        RestartLevel();
    }

    /// <summary>
    /// Shows the next-level loader for three seconds before loading.
    /// </summary>
    public IEnumerator NextLevelCo()
    {
        LevelController.Instance.NextLevelLoading.SetActive(true);
        yield return new WaitForSeconds(3f);
        NextLevel();
    }

    public void UpdateComplete()
    {
        GetLastLevel();
    }

    public void GetLastLevel()
    {
        playerLastLevel = UserGameData.FindIndex(a => !a.isCompleted);
    }

    /// <summary>
    /// Called after a level loads. The level's own start markers move the persistent LevelStart
    /// objects, and their parent objects are destroyed. Multiplayer then begins choosing
    /// characters, while single player shows its controls and spawns straight away.
    /// </summary>
    public void LevelLoadComplete()
    {
        if (GameObject.Find("Levelstart_Fireboy") != null) {
            GameObject.Find("LevelStart0").transform.position = GameObject.Find("Levelstart_Fireboy").transform.position;
            Destroy(GameObject.Find("Levelstart_Fireboy").transform.parent.gameObject);
        }
        if (GameObject.Find("Levelstart_Watergirl") != null) {
            GameObject.Find("LevelStart1").transform.position = GameObject.Find("Levelstart_Watergirl").transform.position;
            Destroy(GameObject.Find("Levelstart_Watergirl").transform.parent.gameObject);
        }
        if (!_isSinglePlayer) {
            DetermineMyCharacter();
            LevelController.Instance.LoadingPeerDataIndicator.SetActive(true);
        } else {
            LevelScreen.SetActive(false);
            MainMenu.SetActive(false);
            ArrowGroup.SetActive(true);
            ButtonGroup.SetActive(true);
            LevelController.Instance.LoadingScreen.SetActive(false);
            CountTime();
            ResetPlayer();
        }
    }

    /// <summary>
    /// Shows an interstitial, adds the 100-point finish bonus to what is left of the countdown, and
    /// plays the success sound one second later.
    /// </summary>
    private void LevelFinished()
    {
        AdMobInterstitial.Instance.ShowInterstitialAd(false);
        currentScore += 100;
        StartCoroutine(LevelSuccessPlaySound());
        if (!_isSinglePlayer) {
            LevelController.Instance.LevelFinished(LocalUserName, peer.name, currentScore);
        } else {
            LevelController.Instance.LevelFinished(string.Empty, string.Empty, currentScore);
        }
    }

    /// <summary>
    /// Resets every per-level flag, vote and timer. Each level starts at 100 points, and totalScore
    /// is summed again from the saved level scores.
    /// </summary>
    private void ClearLevelStuff()
    {
        iAmReady = false;
        peerReady = false;
        waitingForReady = false;
        hasLevelStarted = false;
        waitCount = 0;
        lastReceivedDataTime = 0;
        RedGateOpened = false;
        BlueGateOpened = false;
        IAmFinished = false;
        PeerFinished = false;
        waitingForRestart = false;
        waitingForNextLevel = false;
        hasPlayerVoted = false;
        hasPeerVoted = false;
        playerVote = false;
        peerVote = false;
        countTime = false;
        currentScore = 100;
        totalScore = UserGameData.Sum(a => a.score);
        PeerNameLabel.text = string.Empty;
        SlowConnectionScreen.SetActive(false);
    }
    /// <summary>
    /// Reloads UserGameData[currentLevel] with fresh per-level state.
    /// </summary>
    public void RestartLevel()
    {
        ClearLevelStuff();
        LevelController.Instance.LoadLevel(UserGameData[currentLevel].levelName);
    }

    /// <summary>
    /// Moves currentLevel forward before loading, so UserGameData must hold an entry at the new
    /// index.
    /// </summary>
    public void NextLevel()
    {
        ClearLevelStuff();
        currentLevel++;
        LevelController.Instance.LoadLevel(UserGameData[currentLevel].levelName);
    }

    private void PlayButtonPressed()
    {
        _isSinglePlayer = false;
        GoogleAnalytics.Client.SendScreenHit("LevelSelection");
        LevelController.Instance.RefreshLevelItems();
        LevelScreen.SetActive(true);
    }

    private void PlaySingleButtonPressed()
    {
        _isSinglePlayer = true;
        GoogleAnalytics.Client.SendScreenHit("LevelSelection");
        LevelController.Instance.RefreshLevelItems();
        LevelScreen.SetActive(true);
    }

    /// <summary>
    /// Multiplayer starts a random-room join for this level and, if the request is accepted, lets
    /// FixedUpdate wait for a partner. Single player resets to character 0, loads the level and
    /// goes to offline mode.
    /// </summary>
    public void PlayLevel(int level)
    {
        currentLevel = level;
        if (!_isSinglePlayer) {
            SwitchCharacterButton.gameObject.SetActive(false);
            if (PhotonHelper.JoinRandomRoom(level)) {
                searchingForPeer = true;
                peerFound = false;
            }
            else
            {
                NPBinding.UI.ShowAlertDialogWithSingleButton("Error", "There was an error while connecting to the main server. Please wait a while, then try again.", "Ok", null);
            }
        } else {
            GoogleAnalytics.Client.SendScreenHit((_isSinglePlayer ? "SP" : "MP") + " | Playing Level - " + (currentLevel + 1));
            SwitchCharacterButton.gameObject.SetActive(true);
            SwitchCharacterButton.image.sprite = this.SwitchCharacterFireboy;
            this._isCurrentFireboy = true;
            myCharacter = 0;
            StartLevelThingies();
            PhotonHelper.Disconnect();
            PhotonNetwork.offlineMode = true;
            Destroy(Peer.gameObject.GetComponent<Rigidbody2D>());

        }
    }

    /// <summary>
    /// Swaps the two characters' places and roles: the new player spawns where the peer stood, and
    /// the new peer where the player stood. The old transforms are read after Destroy, which is
    /// deferred to the end of the frame.
    /// </summary>
    public void SwitchCharacterPressed()
    {
        int character = -1;
        int peerCharacter = -1;
        Transform t0 = ThisPlayer.gameObject.transform;
        Transform t1 = Peer.gameObject.transform;
        if (this._isCurrentFireboy) {
            SwitchCharacterButton.image.sprite = this.SwitchCharacterWatergirl;
            character = 1;
            peerCharacter = 0;
            this._isCurrentFireboy = false;
        } else {
            SwitchCharacterButton.image.sprite = this.SwitchCharacterFireboy;
            character = 0;
            peerCharacter = 1;
            this._isCurrentFireboy = true;
        }
        Destroy(ThisPlayer.gameObject);
        Destroy(Peer.gameObject);
        ThisPlayer = Instantiate(this.PlayerPrefabs[character], t1.position, t1.rotation).GetComponent<CorgiController>();
        ThisPlayer.Tick += this.ThisPlayer_Tick;
        GameManager.Instance.Player = this.ThisPlayer.gameObject.GetComponent<CharacterBehavior>();
        this.myCharacter = character;
        Peer = Instantiate(this.PeerPrefabs[peerCharacter], t0.position, t0.rotation).GetComponent<CorgiControllerMultiplayer>();
        Destroy(Peer.gameObject.GetComponent<Rigidbody2D>());
    }

    public void OpenRateUs()
    {
        Application.OpenURL("market://details?id=com.talririo.fwonline");
    }

    public void OpenLeaderboards()
    {
        GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI("YOUR_LEADERBOARD_ID");
    }

    /// <summary>
    /// Sets up the network helper and routes every incoming event to HandleActionDataReceived.
    /// </summary>
    private void GameCenterInitActions()
    {
        PhotonHelper = new PhotonHelper();
        PhotonNetwork.OnEventCall += HandleActionDataReceived;
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        // When the app regains focus, a dropped online connection gets a new helper, while losing
        // focus disconnects an online session.
        if (hasFocus) {
            if (!_isSinglePlayer) {
                if (!PhotonNetwork.connected) {
                    PhotonHelper.Disconnect();
                    PhotonHelper = new PhotonHelper();
                }
            }
            GoogleAnalytics.Client.SendScreenHit("DidBecomeActive");
        } else {
            if (!_isSinglePlayer) {
                PhotonHelper.Disconnect();
            }
            GoogleAnalytics.Client.SendScreenHit("EnteredBackground");
        }
    }

    /// <summary>
    /// Sets isConnected first, so messages sent during level start are not dropped by SendData.
    /// </summary>
    private void HandleActionMatchStarted()
    {
        isConnected = true;
        StartLevelThingies();
    }

    /// <summary>
    /// Shows the loading screens, hides the menus and loads UserGameData[currentLevel];
    /// LevelLoadComplete continues once loading ends.
    /// </summary>
    private void StartLevelThingies()
    {
        LevelController.Instance.LoadingScreen.SetActive(true);
        LevelController.Instance.LoadingLevelIndicator.SetActive(true);
        MainMenu.SetActive(false);
        LevelScreen.SetActive(false);
        LevelController.Instance.LoadLevel(UserGameData[currentLevel].levelName);
    }

    /// <summary>
    /// Decodes each event payload as a PeerMessage and sends it on by type; payloads that
    /// deserialize as invalid are ignored.
    /// </summary>
    private void HandleActionDataReceived(byte eventcode, object content, int senderid)
    {
        byte[] contentBytes = (byte[])content;
        if (contentBytes != null) {
            PeerMessage message = PeerMessage.Deserialize(contentBytes);
            if (!message.isValid) {
                return;
            }
            switch (message.messageType) {
                case PeerMessageType.Data:
                    // Drops movement that is older than the last applied packet, so a late
                    // unreliable packet cannot move the peer back.
                    if (lastReceivedDataTime > message.Time) {
                        return;
                    }
                    lastReceivedDataTime = message.Time;
                    Peer.HandleMessage(message);
                    break;
                case PeerMessageType.Object:
                    GameManager.Instance.PeerObjectMoved(message.objectMessage);
                    break;
                case PeerMessageType.Action:
                    switch (message.actionMessage.messagetype) {
                        case ActionMessageType.ActivateObjectsWithColor:
                            GameManager.Instance.PeerLeverActivated(message.actionMessage.message);
                            break;
                        case ActionMessageType.DeactivateObjectsWithColor:
                            GameManager.Instance.PeerLeverDeactivated(message.actionMessage.message);
                            break;
                        case ActionMessageType.GateOpened:
                            GameManager.Instance.PeerGateOpened(message.actionMessage.message);
                            break;
                        case ActionMessageType.GateClosed:
                            GameManager.Instance.PeerGateClosed(message.actionMessage.message);
                            break;
                        case ActionMessageType.CollectedDiamond:
                            GameManager.Instance.PeerCollectedDiamond(message.actionMessage.message);
                            break;
                        default:
                            break;
                    }
                    break;
                case PeerMessageType.Level:
                    switch (message.levelMessage.messagetype) {
                        case LevelMessageType.PlayerChange:
                            ReplacePeer(message.levelMessage.message);
                            break;
                        case LevelMessageType.Determine:
                            PeerDeterminedCharacter(message.levelMessage.message);
                            break;
                        case LevelMessageType.Ready:
                            PeerReady();
                            break;
                        case LevelMessageType.PlayerDead:
                            PeerHasDead();
                            break;
                        case LevelMessageType.LevelFinished:
                            PeerLevelFinished();
                            break;
                        // A Result byte of 1 is a yes vote, and any other value is a no.
                        case LevelMessageType.Result:
                            hasPeerVoted = true;
                            peerVote = message.levelMessage.message == 1 ? true : false;
                            break;
                        case LevelMessageType.Disconnected:
                            PeerDisconnected();
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }
        }
    }

    public void Time()
    {

    }

    void OnGUI()
    {
    }
}
