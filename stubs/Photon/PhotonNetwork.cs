// Stand-in for PUN 1.x's PhotonNetwork: the game's server is not rebuilt; rooms are kept in this process
// and callbacks are sent at once, by name, to the scene's MonoBehaviours as PUN sends them.
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>
/// PUN's DisconnectCause has many more members; this stub defines only the one it sends.
/// </summary>
public enum DisconnectCause { ExceptionOnConnect = 1023 }

public static class PhotonNetwork
{
    public delegate void EventCallback(byte eventCode, object content, int senderId);
    public static EventCallback OnEventCall;

    public static bool autoJoinLobby = true;

    internal static bool isConnected;
    internal static bool isOfflineMode;
    internal static Room currentRoom;
    internal static readonly List<Room> Rooms = new List<Room>();
    static PhotonPlayer localPlayer = new PhotonPlayer(true, -1, string.Empty);

    public static bool connected { get { return isOfflineMode || isConnected; } }
    public static Room room { get { return currentRoom; } }
    public static PhotonPlayer player { get { return localPlayer; } }
    public static PhotonPlayer[] playerList { get { return currentRoom != null ? currentRoom.Players.ToArray() : new[] { localPlayer }; } }

    public static string playerName
    {
        get { return localPlayer.name; }
        set { localPlayer.name = value; }
    }

    public static bool offlineMode
    {
        get { return isOfflineMode; }
        set
        {
            if (value == isOfflineMode) return;
            if (value && isConnected)
            {
                Debug.LogError("Can't start OFFLINE mode while connected!");
                return;
            }
            isOfflineMode = value;
            currentRoom = null;
            localPlayer.ID = -1;
            if (value) SendMonoMessage("OnConnectedToMaster");
        }
    }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (isOfflineMode)
        {
            isOfflineMode = false;
            currentRoom = null;
            Debug.LogWarning("ConnectUsingSettings() disabled the offline mode. No longer offline.");
        }
        if (isConnected)
        {
            Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'.");
            return false;
        }
        if (!PhotonHost.ServerReachable)
        {
            SendMonoMessage("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
            return true;
        }
        isConnected = true;
        SendMonoMessage("OnConnectedToPhoton");
        // After joining the lobby, PUN also sends OnReceivedRoomListUpdate; this stub sends no
        // room list callback.
        SendMonoMessage(autoJoinLobby ? "OnJoinedLobby" : "OnConnectedToMaster");
        return true;
    }

    public static void Disconnect()
    {
        if (isOfflineMode)
        {
            isOfflineMode = false;
            currentRoom = null;
            localPlayer.ID = -1;
            SendMonoMessage("OnDisconnectedFromPhoton");
            return;
        }
        if (!isConnected) return;
        if (currentRoom != null)
        {
            LeaveCurrentRoom();
            SendMonoMessage("OnLeftRoom");
        }
        isConnected = false;
        SendMonoMessage("OnDisconnectedFromPhoton");
    }

    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
    {
        if (isOfflineMode)
        {
            if (currentRoom != null) { Debug.LogError("JoinRandomRoom failed. In offline mode you still have to leave a room to enter another."); return false; }
            EnterOfflineRoom("offline room", null);
            return true;
        }
        if (!isConnected || currentRoom != null)
        {
            Debug.LogError("JoinRandomRoom failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster.");
            return false;
        }
        Room found = Rooms.FirstOrDefault(r => r.Matches(expectedCustomRoomProperties, expectedMaxPlayers));
        if (found == null)
        {
            SendMonoMessage("OnPhotonRandomJoinFailed", (object)new object[] { (short)32760, "No match found" });
            return true;
        }
        found.Add(localPlayer);
        currentRoom = found;
        SendMonoMessage("OnJoinedRoom");
        return true;
    }

    /// <summary>
    /// typedLobby is ignored here, so every room goes into the one Rooms list, whereas PUN puts the
    /// room in the given lobby.
    /// </summary>
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (isOfflineMode)
        {
            if (currentRoom != null) { Debug.LogError("CreateRoom failed. In offline mode you still have to leave a room to enter another."); return false; }
            EnterOfflineRoom(roomName, roomOptions);
            return true;
        }
        if (!isConnected || currentRoom != null)
        {
            Debug.LogError("CreateRoom failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster.");
            return false;
        }
        if (string.IsNullOrEmpty(roomName)) roomName = System.Guid.NewGuid().ToString();
        if (Rooms.Any(r => r.name == roomName))
        {
            SendMonoMessage("OnPhotonCreateRoomFailed", (object)new object[] { (short)32766, "A game with the specified id already exist." });
            return true;
        }
        currentRoom = new Room(roomName, roomOptions);
        currentRoom.Add(localPlayer);
        Rooms.Add(currentRoom);
        SendMonoMessage("OnCreatedRoom");
        SendMonoMessage("OnJoinedRoom");
        return true;
    }

    public static bool LeaveRoom()
    {
        if (isOfflineMode)
        {
            currentRoom = null;
            localPlayer.ID = -1;
            SendMonoMessage("OnLeftRoom");
            return true;
        }
        if (currentRoom == null)
        {
            Debug.LogWarning("PhotonNetwork.LeaveRoom() called, while not in a room or while already leaving a room.");
            return false;
        }
        LeaveCurrentRoom();
        SendMonoMessage("OnLeftRoom");
        // PUN goes back to the master server after leaving a room.
        SendMonoMessage(autoJoinLobby ? "OnJoinedLobby" : "OnConnectedToMaster");
        return true;
    }

    /// <summary>
    /// PUN delivers the event to the room's other players; here nothing is delivered. Online the
    /// call is only recorded in PhotonHost.SentEvents, and offline it is not recorded at all.
    /// sendReliable and options have no effect on delivery.
    /// </summary>
    public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options)
    {
        if (currentRoom == null || eventCode >= 200)
        {
            Debug.LogWarning("RaiseEvent() failed. Your event is not being sent! Check if your are in a Room and the eventCode must be less than 200 (0..199).");
            return false;
        }
        if (!isOfflineMode)
            PhotonHost.SentEvents.Add(new PhotonHost.SentEvent(eventCode, eventContent, sendReliable, options, localPlayer.ID));
        return true;
    }

    static void EnterOfflineRoom(string roomName, RoomOptions options)
    {
        currentRoom = new Room(roomName, options);
        currentRoom.Add(localPlayer);
        SendMonoMessage("OnCreatedRoom");
        SendMonoMessage("OnJoinedRoom");
    }

    static void LeaveCurrentRoom()
    {
        currentRoom.Remove(localPlayer);
        if (currentRoom.playerCount == 0) Rooms.Remove(currentRoom);
        currentRoom = null;
        localPlayer.ID = -1;
    }

    internal static void Reset()
    {
        OnEventCall = null;
        autoJoinLobby = true;
        isConnected = false;
        isOfflineMode = false;
        currentRoom = null;
        Rooms.Clear();
        localPlayer = new PhotonPlayer(true, -1, string.Empty);
    }

    // Like PUN's SendMonoMessage: to every MonoBehaviour that has the method (with or without the argument).
    internal static void SendMonoMessage(string methodName, params object[] args)
    {
        foreach (var mb in Object.FindObjectsOfType<MonoBehaviour>())
            UnityEngine.Host.Invoke(mb, methodName, args);
    }
}
