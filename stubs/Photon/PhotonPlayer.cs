// Stand-in for PUN's PhotonPlayer and Room: the players and rooms the in-process Photon stand-in keeps.
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;

public class PhotonPlayer
{
    public int ID { get; internal set; }
    public string name;
    public readonly bool isLocal;

    public PhotonPlayer(bool isLocal, int actorID, string name)
    {
        this.isLocal = isLocal;
        ID = actorID;
        this.name = name;
    }

    public override string ToString() { return "'" + name + "' #" + ID; }
}

public class Room
{
    public string name { get; internal set; }
    public byte maxPlayers;
    /// <summary>
    /// In PUN, setting open, visible or maxPlayers on the current room sends the change to the
    /// server; here they are plain fields that Matches reads directly.
    /// </summary>
    public bool open = true;
    public bool visible = true;
    public Hashtable customProperties = new Hashtable();
    public string[] propertiesListedInLobby = new string[0];
    public int masterClientId { get; internal set; }
    public int playerCount { get { return Players.Count; } }

    internal readonly List<PhotonPlayer> Players = new List<PhotonPlayer>();
    internal int lastActorId;

    internal Room(string name, RoomOptions options)
    {
        this.name = name;
        if (options != null)
        {
            maxPlayers = options.maxPlayers;
            open = options.isOpen;
            visible = options.isVisible;
            if (options.customRoomProperties != null)
                foreach (var kv in options.customRoomProperties) customProperties[kv.Key] = kv.Value;
            if (options.customRoomPropertiesForLobby != null) propertiesListedInLobby = options.customRoomPropertiesForLobby;
        }
    }

    internal void Add(PhotonPlayer p)
    {
        p.ID = ++lastActorId;
        Players.Add(p);
        if (Players.Count == 1) masterClientId = p.ID;
    }

    // Removes a player; when the master leaves, the remaining player with the lowest ID becomes master.
    internal bool Remove(PhotonPlayer p)
    {
        Players.Remove(p);
        if (p.ID != masterClientId || Players.Count == 0) return false;
        masterClientId = Players.Min(a => a.ID);
        return true;
    }

    // Random matchmaking sees only the properties listed for the lobby.
    internal bool Matches(Hashtable filter, byte expectedMaxPlayers)
    {
        if (!open || !visible || (maxPlayers > 0 && playerCount >= maxPlayers)) return false;
        if (expectedMaxPlayers > 0 && maxPlayers != expectedMaxPlayers) return false;
        if (filter == null) return true;
        return filter.All(kv => propertiesListedInLobby.Contains(kv.Key as string) && Equals(customProperties[kv.Key], kv.Value));
    }

    public override string ToString() { return "Room: '" + name + "' " + playerCount + "/" + maxPlayers; }
}
