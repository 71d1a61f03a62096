// Stand-in for PUN's RoomOptions, TypedLobby, LobbyType and RaiseEventOptions (PUN 1.x names).
using ExitGames.Client.Photon;

public class RoomOptions
{
    public byte maxPlayers;
    public bool isVisible = true;
    public bool isOpen = true;
    public Hashtable customRoomProperties;
    public string[] customRoomPropertiesForLobby = new string[0];
}

public enum LobbyType : byte { Default = 0 }

public class TypedLobby
{
    public string Name;
    public LobbyType Type;
    public static readonly TypedLobby Default = new TypedLobby();

    public TypedLobby() { Name = string.Empty; Type = LobbyType.Default; }
}

/// <summary>
/// Holds no settings here; PUN's RaiseEventOptions chooses the receivers and caching for an event.
/// </summary>
public class RaiseEventOptions
{
    public static readonly RaiseEventOptions Default = new RaiseEventOptions();
}
