/*
 * Moves game events between players as private chat messages once the player is logged in. Update
 * first waits until a connection is possible and starts one. From then on it pumps the client each
 * frame, ages both event queues and drops expired events, handles at most one received event, and
 * flushes outgoing events only after OnConnected has fired. The Send methods only enqueue, so
 * calls made before the connection finishes are held until they are sent or their time to live
 * runs out. Received events arrive through OnPrivateMessage and are dispatched by type to the
 * dialog or multiplayer code.
 */
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon.Chat;
using Facebook.Unity;
using UnityEngine;

public class Chat: MonoBehaviour, IChatClientListener {
  
  private const string APP_ID = "YOUR_PHOTON_CHAT_APP_ID";

  private const string CHAT_APP_VERSION = "1.0";

  private ChatClient chatClient;

  /// <summary>
  /// Set from the result of Connect and cleared on disconnect, so the next Update tries to connect
  /// again.
  /// </summary>
  private Boolean isConnectionInitiated;

  private FriendsFinder friendsFinder;

  private string[] friends;

  private List<ChatEvent> toSendEvents = new List<ChatEvent>();
  private List<ChatEvent> receivedEvents = new List<ChatEvent>();

  /// <summary>
  /// Set in Awake so other components can reach the single chat instance.
  /// </summary>
  public static Chat chat { get; private set; }

  public int onlineStatus { get; private set; }

  public Boolean isConnected { get; private set; }



  public void Awake() {
    chat = this;
  }

  public void Start() {
    isConnected = false;
    onlineStatus = 0;

    friendsFinder = FindObjectOfType<FriendsFinder>();
  }

  public void SendReplayRequestToMasterClient() {
    ChatEvent evnt = ChatEvent.CreateEvent(ChatEvent.Type.PlayAgainRequest);
    toSendEvents.Add(evnt);
  }

  public void SendReplayResponse(string player, ResponsePlayAgainChatEvent.ResponseType type) {
    ResponsePlayAgainChatEvent evnt = (ResponsePlayAgainChatEvent)ChatEvent.CreateEvent(ChatEvent.Type.PlayAgainResponse);
    evnt.player = player;
    evnt.respType = type;
    toSendEvents.Add(evnt);
  }

  public void SendInvitation(string friend) {
    ChatEvent evnt = ChatEvent.CreateEvent(ChatEvent.Type.Invite);
    evnt.player = friend;
    toSendEvents.Add(evnt);
  }

  /// <summary>
  /// Queues one event per player, each sent separately to that player.
  /// </summary>
  public void SendPlayAgainInvitations(string[] players, string oldRoom, string newRoom) {
    foreach (string p in players) {
      PlayAgainInviteChatEvent evnt = (PlayAgainInviteChatEvent)ChatEvent.CreateEvent(ChatEvent.Type.PlayAgainInvite);
      evnt.oldRoom = oldRoom;
      evnt.newRoom = newRoom;
      evnt.player = p; 
      toSendEvents.Add(evnt);
    }
  }

  /// <summary>
  /// Before the connection is up, only the latest list is kept. OnConnected passes it on and clears
  /// it.
  /// </summary>
  public void AddFriends(string[] friends) {
    if (isConnected) {
      chatClient.AddFriends(friends);
    } else {
      this.friends = friends;
    }
  }

  /// <summary>
  /// Does nothing while disconnected, so a status requested then is lost.
  /// </summary>
  public void SetOnlineStatus(int status, string nickname = null) {
    if (!isConnected) {
      print("Can't set online status -> not connected!");
      return;
    }

    onlineStatus = status;

    if (nickname == null) {
      chatClient.SetOnlineStatus(status);
    } else {
      chatClient.SetOnlineStatus(status, nickname);
    }
  }


  public void Update() {
    if (isConnectionInitiated) {
      UpdateConnected();
    } else {
      UpdateNotConnected();
    }
  }


  private void UpdateConnected() {
    chatClient.Service();

    UpdateEvents(toSendEvents);
    UpdateEvents(receivedEvents);

    ReceiveEvent();
    // Until the connection completes, the events wait in the queue.
    if (isConnected) {
      SendEvents();
    }
  }

  private void UpdateEvents(List<ChatEvent> events) {
    // Walks backward so RemoveAt does not skip the element after a removed one.
    for (int i = events.Count - 1; 0 <= i; i--) {
      events[i].Update();
      if (events[i].IsObsolete()) {
        events.RemoveAt(i);
      }
    }
  }

  private void SendEvents() {
    // Drains the whole queue in one frame, sending the last queued event first.
    for (int i = toSendEvents.Count - 1; 0 <= i; i--) {
      SendEvent(toSendEvents[i]);
      toSendEvents.RemoveAt(i);
    }
 }

  private void ReceiveEvent() {
    // Takes only the oldest event, so a burst of messages is spread over several frames and may
    // expire before it is handled.
    if (0 < receivedEvents.Count) {
      ChatEvent evnt = receivedEvents[0];
      receivedEvents.RemoveAt(0);
      ProcessEvent(evnt);
    }
  }


  /// <summary>
  /// CreateEvent builds the subclass that matches each type, so these casts hold for parsed events.
  /// </summary>
  private void ProcessEvent(ChatEvent e) {
    switch (e.type) {
    case ChatEvent.Type.Invite:
      ProcessInvite((InviteChatEvent)e);
      break;
    case ChatEvent.Type.PlayAgainInvite:
      ProcessPlayAgainInvite((PlayAgainInviteChatEvent)e);
      break;
    case ChatEvent.Type.PlayAgainRequest:
      ProcessPlayAgainRequest((RequestPlayAgainChatEvent)e);
      break;
    case ChatEvent.Type.PlayAgainResponse:
      ProcessPlayAgainResponse((ResponsePlayAgainChatEvent)e);
      break;
    }
  }

  private void ProcessInvite(InviteChatEvent e) {
    // With online status 6, invitations are dropped without showing a dialog.
    if (onlineStatus != 6) {
      UIController.uic.ShowInvitationDialog(e, e.room);
    }
  }

  private void ProcessPlayAgainInvite(PlayAgainInviteChatEvent e) {
    MultiplayerManager.mm.ReplayInviteReceived(e);
  }

  private void ProcessPlayAgainRequest(RequestPlayAgainChatEvent e) {
    MultiplayerManager.mm.ReplayRequestReceived(e);
  }

  private void ProcessPlayAgainResponse(ResponsePlayAgainChatEvent e) {
    MultiplayerManager.mm.ReplayResponseReceived(e);
  }

  /// <summary>
  /// The event's player field names the recipient, and the whole event travels as its JSON text.
  /// </summary>
  private void SendEvent(ChatEvent e) {
    chatClient.SendPrivateMessage(e.player, e.ToJson());
  }


  private void UpdateNotConnected() {
    if (CanConnect()) {
      ConnectToChat();
    }
  }

  private void ConnectToChat() {
    chatClient = new ChatClient(this);
    chatClient.ChatRegion = "EU";
    ExitGames.Client.Photon.Chat.AuthenticationValues av = new ExitGames.Client.Photon.Chat.AuthenticationValues();

    av.UserId = PhotonNetwork.playerName;
    av.AuthType = ExitGames.Client.Photon.Chat.CustomAuthenticationType.None;

    // If Connect returns false the flag stays false, and the next frame tries again.
    isConnectionInitiated = chatClient.Connect(APP_ID, CHAT_APP_VERSION, av);
  }



  private Boolean CanConnect() {
    // Also keeps the Photon player name, which becomes the chat user id, under 32 characters.
    return FB.IsLoggedIn && 
      PhotonNetwork.playerName != null && 
      PhotonNetwork.playerName.Length < 32;
  }

  public void DebugReturn(ExitGames.Client.Photon.DebugLevel level, string message) {
    print("level: " + level + " msg: " + message);
  }

  public void OnDisconnected() {
    isConnected = false;
    print("Disconnected from chat!");
    isConnectionInitiated = false;
  }

  public void OnConnected() {
    print("Connected to chat!");
    isConnected = true;
    
    string nickname = DataHolder.dh.playerData.nickname;
    // Status 2 is announced with the saved nickname as soon as the connection is up.
    SetOnlineStatus(2, nickname);
    if (friends != null) {
      AddFriends(friends);
      friends = null;
    }
  }

  public void OnChatStateChange(ChatState state) {
    print("Chat state changed: " + state);
  }

  /// <summary>
  /// Channel messages are only logged. Game events travel as private messages.
  /// </summary>
  public void OnGetMessages(string channelName, string[] senders, object[] messages) {
    print("Message received in channel: " + 
                channelName + 
                " from senders[0]: " + 
                senders[0] + 
                " msg[0]: " + 
                messages[0]);
  }

  public void OnPrivateMessage(string sender, object message, string channelName) {
    if (sender.Equals(PhotonNetwork.playerName)) {
      // ignore messages sent to ourself
      return;
    }

    // The player field is overwritten with the sender, so replies built from this event go back to
    // whoever sent it. The time to live is whatever the sender had left.
    ChatEvent e = ChatEvent.FromJson(message.ToString());
    e.player = sender;
    receivedEvents.Add(e);
  }
  
  public void OnSubscribed(string[] channels, bool[] results) {
    print("subscribed to some changes with some results...");
  }
  
  public void OnUnsubscribed(string[] channels) {
    print("unsuscribed from some channels...");
  }

  public void OnStatusUpdate(string user, int status, bool gotMessage, object message) {
    print("Status updated for user: " + 
                user + 
                " in status: " + 
                status + 
                " and got message: " + 
                gotMessage + 
                " with msg: " + 
                message);
    // Friend status changes are forwarded to the friends finder looked up in Start.
    friendsFinder.FriendOnlineStatusUpdated(user, status);
  }
}
