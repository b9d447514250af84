/*
 * Queues Facebook SDK requests and runs them one at a time. Awake sets the static instance and
 * starts SDK init; a restored session queues a request for the user's own data. The public actions
 * log an analytics event (GetFriends excepted) and queue a LOGIN command first when the user is
 * not logged in, then their own command. Update starts each queued command only after the current
 * one reports finished. A received friends list is stored by SetFriends, which then notifies any
 * subscriber.
 */
using System.Collections.Generic;
using Facebook.Unity;
using SimpleJSON;
using UnityEngine;

public class FBController : MonoBehaviour
{
    private FBCommand currentCommand;

    public DravodexAnalytics analytics;
    public Controller c;
    public static FBController fb { get; set; }
    private Queue<FBCommand> executionQueue = new Queue<FBCommand>();
    public List<FBFriend> friends;

    public delegate void FriendsListAcquiredDelegate();

    public FriendsListAcquiredDelegate FriendsListAquired;

    private void Awake()
    {
        // The static accessor points at whichever instance ran Awake last.
        fb = this;
        // Update reads currentCommand.IsFinished from the first frame, so it needs a command here
        // before anything is queued.
        currentCommand = FBCommand.CreateCommand(FBCommand.Command.EMPTY, this);
        CallFBInit();
    }


    void OnApplicationPause(bool pauseStatus)
    {
        // ActivateApp is repeated only on resume and only once init has completed.
        if (!pauseStatus)
        {
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
            }
        }
    }

    public void SetFriends(List<FBFriend> friends)
    {
        this.friends = friends;
        // With no subscriber the list is still stored, and the notification is skipped.
        if (FriendsListAquired != null)
        {
            FriendsListAquired();
        }
    }

    private void CallFBInit()
    {
        FB.Init(OnInitComplete, OnHideUnity);
    }

    private void OnHideUnity(bool isGameShown)
    {
        Debug.Log("OnFBInit: Is game showing? " + isGameShown);
    }

    private void OnInitComplete()
    {
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }

        // A session already restored by init queues GET_MY_DATA without any LOGIN command.
        if (FB.IsLoggedIn)
        {
            LoginComlete();
        }
        Debug.Log("FB.Init completed: " + FB.IsInitialized + ", Is user logged in? " + FB.IsLoggedIn);
    }


    public void LoginComlete()
    {
        executionQueue.Enqueue(FBCommand.CreateCommand(FBCommand.Command.GET_MY_DATA, this));
    }


    public void Update()
    {
        // Queued commands run in FIFO order, and none starts while another is running.
        if(currentCommand.IsFinished && executionQueue.Count > 0)
        {
            currentCommand = executionQueue.Dequeue();
            currentCommand.Execute();
        }
    }

    private void CheckLogin ()
    {
        if (!FB.IsLoggedIn)
        {
            executionQueue.Enqueue(FBCommand.CreateCommand(FBCommand.Command.LOGIN, this));
        }
    }

    public void Login()
    {
        DravodexAnalytics.analytics.LogEvent("FB", "Login", "Login to FB", GameStats.gs.Level);
        CheckLogin();
    }

    public void PostHS()
    {
        DravodexAnalytics.analytics.LogEvent("FB", "Post HS", "Post HS to FB", GameStats.gs.Level);
        CheckLogin();
        // CheckLogin queues any LOGIN ahead of this command, so the post waits until that command
        // finishes.
        executionQueue.Enqueue(FBCommand.CreateCommand(FBCommand.Command.POST_HS, this));
    }

    public void InviteFBFriends()
    {
        DravodexAnalytics.analytics.LogEvent("FB", "Invite Friends", "Invite FB Friends to Play", GameStats.gs.Level);
        CheckLogin();
        executionQueue.Enqueue(FBCommand.CreateCommand(FBCommand.Command.INVITE_FRIENDS, this));
    }

    public void GetFriends()
    {
        CheckLogin();
        executionQueue.Enqueue(FBCommand.CreateCommand(FBCommand.Command.GET_FRIENDS, this));
    }
}
