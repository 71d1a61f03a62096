// The host's and tests' side of the Photon stand-in (no PUN counterpart): the other players and what was sent to them.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class PhotonHost
{
    public class SentEvent
    {
        public readonly byte Code;
        public readonly object Content;
        public readonly bool Reliable;
        public readonly RaiseEventOptions Options;
        public readonly int SenderId;

        public SentEvent(byte code, object content, bool reliable, RaiseEventOptions options, int senderId)
        {
            Code = code; Content = content; Reliable = reliable; Options = options; SenderId = senderId;
        }
    }

    // Every event the local player raised in a room, in order.
    public static readonly List<SentEvent> SentEvents = new List<SentEvent>();

    // When false, ConnectUsingSettings fails (OnFailedToConnectToPhoton) and operations are refused.
    public static bool ServerReachable = true;

    public static IList<Room> Rooms { get { return PhotonNetwork.Rooms.AsReadOnly(); } }

    // Another player creates a room and waits in it, so JoinRandomRoom can find it.
    public static PhotonPlayer OpenRoom(string playerName, RoomOptions options, string roomName = null)
    {
        var room = new Room(string.IsNullOrEmpty(roomName) ? System.Guid.NewGuid().ToString() : roomName, options);
        var p = new PhotonPlayer(false, 0, playerName);
        room.Add(p);
        PhotonNetwork.Rooms.Add(room);
        return p;
    }

    // A second player joins the room the local player is in: OnPhotonPlayerConnected.
    public static PhotonPlayer JoinPlayer(string playerName)
    {
        var room = PhotonNetwork.currentRoom;
        if (room == null || PhotonNetwork.isOfflineMode) throw new System.InvalidOperationException("The local player is not in an online room.");
        if (room.maxPlayers > 0 && room.playerCount >= room.maxPlayers) throw new System.InvalidOperationException("The room is full.");
        var p = new PhotonPlayer(false, 0, playerName);
        room.Add(p);
        PhotonNetwork.SendMonoMessage("OnPhotonPlayerConnected", p);
        return p;
    }

    // That player raises an event: the local OnEventCall receives it.
    public static void RaiseEvent(PhotonPlayer sender, byte eventCode, object content)
    {
        var room = PhotonNetwork.currentRoom;
        if (room == null || !room.Players.Contains(sender)) throw new System.InvalidOperationException(sender + " is not in the local player's room.");
        if (PhotonNetwork.OnEventCall != null) PhotonNetwork.OnEventCall(eventCode, content, sender.ID);
    }

    // That player leaves: OnMasterClientSwitched when the master left, then OnPhotonPlayerDisconnected.
    public static void RemovePlayer(PhotonPlayer player)
    {
        var room = PhotonNetwork.Rooms.FirstOrDefault(r => r.Players.Contains(player));
        if (room == null) return;
        bool masterSwitched = room.Remove(player);
        if (room.playerCount == 0) PhotonNetwork.Rooms.Remove(room);
        if (room != PhotonNetwork.currentRoom) return;
        if (masterSwitched) PhotonNetwork.SendMonoMessage("OnMasterClientSwitched", room.Players.First(a => a.ID == room.masterClientId));
        PhotonNetwork.SendMonoMessage("OnPhotonPlayerDisconnected", player);
    }

    public static void Reset()
    {
        SentEvents.Clear();
        ServerReachable = true;
        PhotonNetwork.Reset();
    }
}
