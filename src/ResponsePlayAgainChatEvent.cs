/*
 * An answer to a play-again request that carries the current room and a response kind, which
 * starts as NotResponsible.
 */
using System;
using SimpleJSON;

public class ResponsePlayAgainChatEvent: ChatEvent {
  private const string ROOM = "R";
  private const string RESP_TYPE = "RT";

  public enum ResponseType {
    Granted,
    Denied,
    NotResponsible
  }


  public ResponsePlayAgainChatEvent(): base() {
    type = Type.PlayAgainResponse;
    ttl = 30;

    if (PhotonNetwork.room != null) {
      room = PhotonNetwork.room.name;
    }

    respType = ResponseType.NotResponsible;
  }

  public ResponseType respType {
    get;
    set;
  }

  public string room {
    get;
    private set;
  }

  public override string ToJson() {
    // The kind travels as its number, so Granted is 0, Denied 1 and NotResponsible 2. Reordering
    // the enum changes what received numbers mean.
    return ToJson("\"" + ROOM + "\":\"" + room + "\",\"" + RESP_TYPE + "\":" + (int)respType);
  }

  public override void SetJsonData(JSONNode data) {
    room = data[ROOM].Value;
    respType = (ResponseType)data[RESP_TYPE].AsInt;
  }
}
