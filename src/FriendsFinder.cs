/*
 * Singleton that holds the player's Facebook friends as ExtendedPlayerData with their online
 * status. Update retries until FB is logged in, then requests the friends once through
 * FBController. The callback builds allFriends from the returned list, sorts it and registers the
 * friend ids with Chat. FriendOnlineStatusUpdated changes the matching entry's flags and pushes
 * the whole array to a FriendsLobbyManager if one is in the scene.
 */
using Facebook.Unity;
using System.Collections.Generic;
using System;
using UnityEngine;

public class FriendsFinder : MonoBehaviour
{
    public static FriendsFinder ff { get; private set; }

    public ExtendedPlayerData[] allFriends;

    /// <summary>
    /// Stays true until a logged-in request is made, so the friends request is sent once per
    /// component.
    /// </summary>
    private bool isGetFBFriendsNotSend = true;

    public void Awake ()
    {
        ff = this;
    }

    public void Start ()
    {
        // An empty array lets lookups and status updates run before the friends list arrives.
        allFriends = new ExtendedPlayerData[0];
    }

    public void Update ()
    {
        if (isGetFBFriendsNotSend) {
            SendGetFriendsFromFB();
        }
    }

    public ExtendedPlayerData GetPlayerData (string id)
    {
        foreach (ExtendedPlayerData p in allFriends) {
            // Linear search that returns the first match, or null when no friend has this id.
            if (p.playerData.FBId.Equals (id)) {
                return p;
            }
        }
        return null;
    }
	
    private void Sort ()
    {
        Array.Sort (allFriends, (d1, d2) => {
            if (d1.isOnline) {
                return 1;
            }
            if (d2.isOnline) {
                return -1;
            }
            return 0;
        });
    }

    private void SendGetFriendsFromFB ()
    {
        if (!FB.IsLoggedIn) {
            return;
        }
        isGetFBFriendsNotSend = false;
        FBController fb = FindObjectOfType<FBController>();
        fb.GetFriends();
        fb.FriendsListAquired = FriendsListAcquired;
    }

    private void FriendsListAcquired ()
    {
        print ("friends list acquired");
        UpdateAllFriends (FBController.fb.friends);
        UpdateFriendsStatus (FBController.fb.friends);
    }

    void UpdateAllFriends (List<FBFriend> friends)
    {
        // The array is replaced with fresh entries, so flags set earlier by
        // FriendOnlineStatusUpdated are not carried over.
        allFriends = new ExtendedPlayerData [friends.Count];
        for (int i = 0; i < allFriends.Length; i++) {
            allFriends [i] = new ExtendedPlayerData ();
            allFriends [i].playerData = GetPlayerData (friends [i]);
        }
        Sort ();
    }

    PlayerData GetPlayerData (FBFriend friend)
    {
        PlayerData playerData = new PlayerData ();
        playerData.realName = friend.Name;
        playerData.FBId = friend.Id;
        return playerData;
    }

    void UpdateFriendsStatus (List<FBFriend> friends)
    {
        print ("update friends status");
        string[] ids = new string[friends.Count];
        for (int i = 0; i < ids.Length; i++) {
            ids [i] = friends [i].Id;
        }
        Chat.chat.AddFriends (ids);
    }

    public void FriendOnlineStatusUpdated (string id, int status)
    {
        foreach (ExtendedPlayerData p in allFriends) {
            if (p.playerData.FBId.Equals (id)) {
                // Only status codes 0, 2 and 6 change flags; 0 clears only isOnline. Any other
                // code leaves the entry as it was.
                switch (status) {
                    case 0:
                        p.isOnline = false;
                        break;
                    case 2:
                        p.isOnline = true;
                        p.isInAGame = false;
                        break;
                    case 6:
                        p.isOnline = true;
                        p.isInAGame = true;
                        break;
                }
                // Stops at the first entry with this id.
                break;
            }
        }
        // The lobby manager is refreshed even when no entry matched the id.
        FriendsLobbyManager flm = FindObjectOfType<FriendsLobbyManager>();
        if (null != flm) {
            flm.UpdateAllFriends (allFriends);
        }
    }
}
