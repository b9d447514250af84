/*
 * Base type for game events carried over chat. Each event has a kind, a time to live in seconds
 * that Update counts down by frame time, and the player it is addressed to or came from. It
 * round-trips through a small JSON wrapper, and subclasses set the kind and lifetime and supply
 * their own fields for the data object.
 */
using System;
using SimpleJSON;

public class ChatEvent {
  private const string TYPE = "T";
  private const string TTL = "TTL";
  private const string DATA = "D";

  public enum Type {
    Invite,
    PlayAgainInvite,
    PlayAgainRequest,
    PlayAgainResponse
  }

  public Type type { get; protected set; }

  public float ttl { get; protected set; }

  public string player {
    get;
    set;
  }

  public static ChatEvent CreateEvent(ChatEvent.Type type) {
    switch (type) {
    case Type.Invite:
      return new InviteChatEvent();
    case Type.PlayAgainInvite:
      return new PlayAgainInviteChatEvent();
    case Type.PlayAgainRequest:
      return new RequestPlayAgainChatEvent();
    case Type.PlayAgainResponse:
      return new ResponsePlayAgainChatEvent();
    default:
      return null;
    }
  }
    
  public void Update() {
    ttl -= UnityEngine.Time.deltaTime;
  }

  public Boolean IsObsolete() {
    return ttl <= 0;
  }

  public virtual string ToJson() {
    return ToJson(string.Empty);
  }

  /// <summary>
  /// Example: an invite with ttl 30 and room r1 gives {"T":"Invite","TTL":30,"D":{"R":"r1"}}. The
  /// kind is written by enum name and read back with Enum.Parse.
  /// </summary>
  public string ToJson(string data) {
    System.Text.StringBuilder builder = new System.Text.StringBuilder();
    builder.Append("{\"T\":\"" + type + "\",");
    builder.Append("\"TTL\":" + ttl.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",");
    builder.Append("\"D\":{" + data + "}}");

    return builder.ToString();
  }

  public static ChatEvent FromJson(string json) {
    JSONNode n = JSON.Parse(json);
    ChatEvent e = CreateEvent((ChatEvent.Type)Enum.Parse(typeof(ChatEvent.Type), n[TYPE]));
    e.ttl = n[TTL].AsFloat;
    e.SetJsonData(n[DATA]);
    return e;
  }

  public virtual void SetJsonData(JSONNode data) {}
}
