/*
 * Starts Google Play Games sign-in and the Photon connection, and matches two-player rooms by
 * level. Creating an instance triggers both the connection and authentication; on success, the
 * social user name becomes the Photon player name and OnSocialAuthentication fires.
 */
using System;
using UnityEngine;
using System.Collections;
using VoxelBusters.NativePlugins;
using GooglePlayGames.BasicApi;
using GooglePlayGames;

public class PhotonHelper
{    
    public static event Action OnSocialAuthentication = delegate { };
    public PhotonHelper()
    {
        var config = new PlayGamesClientConfiguration.Builder()                
                .Build();

        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.Activate();
        PhotonNetwork.ConnectUsingSettings(MultiplayerHandler.GameVersion);
        Social.localUser.Authenticate(ProcessAuthentication);
    }

    public bool JoinRandomRoom(int level)
    {
        var filterProperties = new ExitGames.Client.Photon.Hashtable
        {
            { "l", level }
        };
        // Joins only a room whose custom property l equals level and that holds at most two
        // players.
        return PhotonNetwork.JoinRandomRoom(filterProperties, 2);
    }

    public bool CreateRoom(int level)
    {
        var options = new RoomOptions() { maxPlayers = 2, isVisible = true };
        options.customRoomProperties = new ExitGames.Client.Photon.Hashtable()
        {
            { "l", level }
        };
        // Listing l for the lobby is what lets JoinRandomRoom filter on it.
        options.customRoomPropertiesForLobby = new string[] { "l" };
        return PhotonNetwork.CreateRoom(string.Empty, options, TypedLobby.Default);
    }

    void ProcessAuthentication(bool success)
    {
        if(success && OnSocialAuthentication != null)
        {
            PhotonNetwork.playerName = Social.localUser.userName;
            OnSocialAuthentication();
        }
    }

    void Update()
    {
    }

    public void Disconnect()
    {
        PhotonNetwork.LeaveRoom();
        PhotonNetwork.Disconnect();
    }
}
