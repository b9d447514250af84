/*
 * A play-again request living 30 seconds that carries the current room. When a master client
 * exists, its name becomes the default recipient.
 */
using System;
using SimpleJSON;

public class RequestPlayAgainChatEvent: ChatEvent {
  private const string ROOM = "R";

  public string room {
    get;
    private set;
  }

  public RequestPlayAgainChatEvent(): base() {
    type = Type.PlayAgainRequest;
    ttl = 30;

    if (PhotonNetwork.room != null) {
      room = PhotonNetwork.room.name;
    }

    if (PhotonNetwork.masterClient != null) {
      player = PhotonNetwork.masterClient.name;
    }
  }

  public override string ToJson() {
    return ToJson("\"" + ROOM + "\":\"" + room + "\"");
  }

  public override void SetJsonData(JSONNode data) {
    room = data[ROOM].Value;
  }
}
