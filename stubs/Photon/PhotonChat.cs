// Stand-in for Photon Chat (ExitGames.Client.Photon.Chat): ChatClient talks to the same stand-in
// server as PUN (PhotonNetwork.ServerAddress) on its own TCP connection. Service() empties the
// received queue and raises the IChatClientListener callbacks: connect/disconnect, private
// messages by user id, and online status (0 offline, 2 online, 6 playing) of added friends.
using System.Text.Json.Nodes;

namespace ExitGames.Client.Photon.Chat
{
    /// <summary>
    /// Four states only; the real ChatState also has name-server and authentication steps, which
    /// this stub skips.
    /// </summary>
    public enum ChatState
    {
        Uninitialized,
        ConnectingToFrontEnd,
        ConnectedToFrontEnd,
        Disconnected,
    }

    /// <summary>The game names the chat's auth type here; the values are those of the global enum.</summary>
    public static class CustomAuthenticationType
    {
        public const global::CustomAuthenticationType None = global::CustomAuthenticationType.None;
    }

    public class AuthenticationValues
    {
        public string UserId { get; set; }
        public global::CustomAuthenticationType AuthType { get; set; } = global::CustomAuthenticationType.None;
    }

    public interface IChatClientListener
    {
        void DebugReturn(DebugLevel level, string message);
        void OnDisconnected();
        void OnConnected();
        void OnChatStateChange(ChatState state);
        void OnGetMessages(string channelName, string[] senders, object[] messages);
        void OnPrivateMessage(string sender, object message, string channelName);
        void OnSubscribed(string[] channels, bool[] results);
        void OnUnsubscribed(string[] channels);
        void OnStatusUpdate(string user, int status, bool gotMessage, object message);
    }

    public class ChatClient
    {
        readonly IChatClientListener listener;
        Wire wire;
        string userId, failure;

        public ChatClient(IChatClientListener listener)
        {
            this.listener = listener;
            State = ChatState.Uninitialized;
        }

        public string ChatRegion { get; set; } = "EU";
        public ChatState State { get; private set; }
        public bool CanChat { get { return State == ChatState.ConnectedToFrontEnd; } }

        /// <summary>
        /// appId, appVersion, ChatRegion and the auth type are not used; only the user id goes to
        /// the server.
        /// </summary>
        public bool Connect(string appId, string appVersion, AuthenticationValues authValues)
        {
            if (wire != null)
            {
                listener.DebugReturn(DebugLevel.WARNING, "Connect() failed: already connected or connecting");
                return false;
            }
            userId = authValues == null ? null : authValues.UserId;
            wire = Wire.Open(PhotonNetwork.ServerAddress);
            failure = wire.Error;
            wire.Send(new JsonObject { ["t"] = "chatHello", ["user"] = userId });
            State = ChatState.ConnectingToFrontEnd;
            return true;
        }

        public void Service()
        {
            string line;
            while (wire != null)
            {
                if (!wire.TryReceive(out line))
                {
                    // While connecting, Service blocks up to a second for each wait on the
                    // server's answer, unlike Photon's Service, which only dispatches what has
                    // already arrived.
                    if (State == ChatState.ConnectingToFrontEnd && wire.WaitForLine(1000)) continue;
                    break;
                }
                if (line[0] == '#')
                {
                    wire = null;
                    if (line == "#fail") listener.DebugReturn(DebugLevel.ERROR, "Connect to " + PhotonNetwork.ServerAddress + " failed: " + failure);
                    State = ChatState.Disconnected;
                    listener.OnChatStateChange(State);
                    listener.OnDisconnected();
                    return;
                }
                JsonObject m = JsonNode.Parse(line).AsObject();
                switch ((string)m["t"])
                {
                    case "chatOk":
                        State = ChatState.ConnectedToFrontEnd;
                        listener.OnChatStateChange(State);
                        listener.OnConnected();
                        break;
                    case "pm":
                        listener.OnPrivateMessage((string)m["from"], Codec.Decode(m["msg"]), (string)m["from"] + ":" + (string)m["to"]);
                        break;
                    case "status":
                        bool got = (bool)m["gotMsg"];
                        listener.OnStatusUpdate((string)m["user"], (int)m["status"], got, got ? Codec.Decode(m["msg"]) : null);
                        break;
                }
            }
        }

        bool Send(string what, JsonObject m)
        {
            if (!CanChat)
            {
                listener.DebugReturn(DebugLevel.ERROR, what + " failed: not connected to chat (state " + State + ")");
                return false;
            }
            wire.Send(m);
            return true;
        }

        public bool SendPrivateMessage(string target, object message)
        {
            return Send("SendPrivateMessage", new JsonObject { ["t"] = "pm", ["to"] = target, ["msg"] = Codec.Encode(message) });
        }

        public bool SetOnlineStatus(int status)
        {
            return Send("SetOnlineStatus", new JsonObject { ["t"] = "status", ["status"] = status });
        }

        public bool SetOnlineStatus(int status, object message)
        {
            return Send("SetOnlineStatus", new JsonObject { ["t"] = "status", ["status"] = status, ["msg"] = Codec.Encode(message) });
        }

        public bool AddFriends(string[] friends)
        {
            if (friends == null || friends.Length == 0) return false;
            var ids = new JsonArray();
            foreach (string f in friends) ids.Add(f);
            return Send("AddFriends", new JsonObject { ["t"] = "friends", ["ids"] = ids });
        }
    }
}
