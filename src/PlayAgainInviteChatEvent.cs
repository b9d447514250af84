/*
 * An invitation to move from an old room to a new one, living 30 seconds. Its data object reads
 * like {"NR":"new","OR":"old"}, and parsing restores both names.
 */
using System;
using SimpleJSON;

public class PlayAgainInviteChatEvent: ChatEvent {
  private const string NEW_ROOM = "NR";
  private const string OLD_ROOM = "OR";

  public string oldRoom {
    get;
    set;
  }

  public string newRoom {
    get;
    set;
  }

  public PlayAgainInviteChatEvent(): base() {
    type = Type.PlayAgainInvite;
    ttl = 30;
  }

  public override string ToJson() {
    return ToJson("\"" + NEW_ROOM + "\":\"" + newRoom + "\"," +
                  "\"" + OLD_ROOM + "\":\"" + oldRoom + "\"");
  }

  public override void SetJsonData(JSONNode data) {
    newRoom = data[NEW_ROOM].Value;
    oldRoom = data[OLD_ROOM].Value;
  }
}
