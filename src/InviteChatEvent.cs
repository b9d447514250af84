/*
 * An invitation naming the inviter's current Photon room. It lives 30 seconds and sends the room
 * under key R, and the room stays null when the sender is outside a room.
 */
using System;
using SimpleJSON;

public class InviteChatEvent: ChatEvent {
  private const string ROOM = "R";

  public string room {
    get;
    set;
  }

  public InviteChatEvent(): base() {
    type = Type.Invite;
    ttl = 30;

    if (PhotonNetwork.room != null) {
      room = PhotonNetwork.room.name;
    }
  }

  public override string ToJson() {
    return ToJson("\"" + ROOM + "\":\"" + room + "\"");
  }

  public override void SetJsonData(JSONNode data) {
    room = data[ROOM].Value;
  }
}
