// Stand-in for the Photon game server (master/game server and Chat server) that the game's PUN
// and Chat clients talk to. Plain TCP on 127.0.0.1, one JSON object per line, field "t" = type.
//
// PUN connection (client -> server):
//   hello{name,userId} -> welcome            name{name}            lobby -> lobby{rooms}
//   create{room?,props,open,visible,max} -> joined{..,created:true} | createFailed{code,msg}
//   join{room} -> joined | joinFailed{code,msg}     random{expect?} -> joined | randomFailed{code,msg}
//   leave -> left        setRoom{open?,visible?,props?}       setMaster{actor}
//   inst{view,prefab,pos,rot,group}   destroy{view}   ser{view,vals}   (relayed to the others with "actor")
// server -> client (room): joined{room,props,open,visible,max,me,master,actors[{id,name,userId}],created}
//   followed by the room's cached inst events; actorJoined{actor}, actorLeft{actor}, master{actor},
//   name{actor,name}, room{open,visible,props}, inst, destroy, ser; lobby members get rooms{rooms}.
// Chat connection: chatHello{user} -> chatOk; pm{to,msg} -> pm{from,to,msg} to the target and the
//   sender; status{status,msg?} -> status{user,status,gotMsg,msg} to everyone who added the user;
//   friends{ids} -> status of each of those users (0 when offline). A closed chat user goes to 0.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

/// <summary>
/// Accepts any number of loopback TCP clients and gives each its own background thread, which reads
/// lines, parses them and hands every message to Handle under the single lock L. Because of that
/// lock, the room list, connection list, chat user map and watcher sets are touched by only one
/// handler at a time, while writes to one client are serialised separately by locking that
/// connection. A client only appears in a room through Join and is removed only through Leave. When
/// the socket ends, Drop takes the client out of its room and its watcher sets and, if it is still
/// the registered chat user, reports it to watchers as status 0.
/// </summary>
class Conn
{
    public int Id;
    public StreamWriter W;
    public string Name = "", UserId = "";
    public Room Room;
    public int Actor;
    public bool InLobby;
    public string ChatUser;
    public int Status = 2;
    public JsonNode StatusMsg;
    public bool HasMsg;
}

class Room
{
    public string Name;
    public JsonObject Props = new JsonObject();
    public bool Open = true, Visible = true;
    public int Max, NextActor = 1, Master;
    public List<Conn> Actors = new List<Conn>();
    public List<JsonObject> Cache = new List<JsonObject>();
}

static class Program
{
    static readonly object L = new object();
    static readonly List<Room> rooms = new List<Room>();
    static readonly List<Conn> conns = new List<Conn>();
    static readonly Dictionary<string, Conn> chatUsers = new Dictionary<string, Conn>();
    static readonly Dictionary<string, HashSet<Conn>> watchers = new Dictionary<string, HashSet<Conn>>();
    static int nextConn = 1, nextRoom = 1;

    static int Main(string[] args)
    {
        int port = 5055;
        for (int i = 0; i + 1 < args.Length; i++)
            if (args[i] == "--port") port = int.Parse(args[i + 1]);
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Log("listening on 127.0.0.1:" + port);
        while (true)
        {
            TcpClient tcp = listener.AcceptTcpClient();
            tcp.NoDelay = true;
            var c = new Conn { W = new StreamWriter(tcp.GetStream(), new UTF8Encoding(false)) { AutoFlush = true } };
            lock (L) { c.Id = nextConn++; conns.Add(c); }
            Log("conn " + c.Id + " open");
            new Thread(() => Serve(c, tcp)) { IsBackground = true }.Start();
        }
    }

    static void Log(string s) { Console.WriteLine(s); }

    static void Serve(Conn c, TcpClient tcp)
    {
        try
        {
            var r = new StreamReader(tcp.GetStream(), Encoding.UTF8);
            string line;
            while ((line = r.ReadLine()) != null)
            {
                if (line.Length == 0) continue;
                JsonObject m;
                try { m = JsonNode.Parse(line).AsObject(); }
                catch (Exception e) { Log("conn " + c.Id + " bad message: " + e.Message); continue; }
                lock (L) Handle(c, m);
            }
        }
        catch (IOException) { }
        catch (ObjectDisposedException) { }
        lock (L) Drop(c);
        tcp.Close();
    }

    static void Send(Conn c, string line)
    {
        try { lock (c) c.W.WriteLine(line); } catch (Exception) { }
    }

    static void Send(Conn c, JsonObject m) { Send(c, m.ToJsonString()); }

    static void ToOthers(Room room, Conn from, JsonObject m)
    {
        string line = m.ToJsonString();
        foreach (Conn o in room.Actors) if (o != from) Send(o, line);
    }

    static string Str(JsonObject m, string key) { return m[key] == null ? null : (string)m[key]; }

    static void Handle(Conn c, JsonObject m)
    {
        string t = Str(m, "t");
        Room room = c.Room;
        switch (t)
        {
            case "hello":
                c.Name = Str(m, "name") ?? "";
                c.UserId = string.IsNullOrEmpty(Str(m, "userId")) ? "user" + c.Id : Str(m, "userId");
                Log("conn " + c.Id + " hello name=" + c.Name + " userId=" + c.UserId);
                Send(c, new JsonObject { ["t"] = "welcome" });
                break;
            case "name":
                c.Name = Str(m, "name") ?? "";
                Log("conn " + c.Id + " name=" + c.Name);
                if (room != null) ToOthers(room, c, new JsonObject { ["t"] = "name", ["actor"] = c.Actor, ["name"] = c.Name });
                break;
            case "lobby":
                if (room != null) { Log("conn " + c.Id + " lobby refused: in room " + room.Name); break; }
                c.InLobby = true;
                Log("conn " + c.Id + " joined the lobby");
                Send(c, new JsonObject { ["t"] = "lobby", ["rooms"] = RoomList() });
                break;
            case "create":
            {
                Leave(c);
                string name = Str(m, "room");
                if (string.IsNullOrEmpty(name)) name = "room-" + nextRoom++ + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);
                if (rooms.Any(x => x.Name == name))
                {
                    Log("conn " + c.Id + " create " + name + " failed: exists");
                    Send(c, Fail("createFailed", 32766, "A game with the specified id already exist."));
                    break;
                }
                var r = new Room { Name = name, Open = (bool?)m["open"] ?? true, Visible = (bool?)m["visible"] ?? true, Max = (int?)m["max"] ?? 0 };
                if (m["props"] is JsonObject p) r.Props = (JsonObject)p.DeepClone();
                rooms.Add(r);
                Log("room " + name + " created by conn " + c.Id + " (open=" + r.Open + " visible=" + r.Visible + " max=" + r.Max + ")");
                Join(c, r, true);
                break;
            }
            case "join":
            {
                string name = Str(m, "room");
                Room r = rooms.FirstOrDefault(x => x.Name == name);
                string why = r == null ? "missing" : !r.Open ? "closed" : Full(r) ? "full" : null;
                if (why != null)
                {
                    Log("conn " + c.Id + " join " + name + " failed: " + why);
                    Send(c, Fail("joinFailed", why == "missing" ? 32758 : why == "closed" ? 32764 : 32765,
                        why == "missing" ? "Game does not exist" : why == "closed" ? "Game closed" : "Game full"));
                    break;
                }
                Leave(c);
                Join(c, r, false);
                break;
            }
            case "random":
            {
                var expect = m["expect"] as JsonObject;
                Room r = rooms.FirstOrDefault(x => x.Open && x.Visible && !Full(x) && x != room &&
                    (expect == null || expect.All(kv => x.Props[kv.Key] != null && x.Props[kv.Key].ToJsonString() == kv.Value?.ToJsonString())));
                if (r == null)
                {
                    Log("conn " + c.Id + " random join failed: no open room");
                    Send(c, Fail("randomFailed", 32760, "No match found"));
                    break;
                }
                Leave(c);
                Join(c, r, false);
                break;
            }
            case "leave":
                Leave(c);
                Send(c, new JsonObject { ["t"] = "left" });
                break;
            case "setRoom":
                if (room == null) break;
                if (m["open"] != null) room.Open = (bool)m["open"];
                if (m["visible"] != null) room.Visible = (bool)m["visible"];
                if (m["props"] is JsonObject np)
                    foreach (var kv in np) room.Props[kv.Key] = kv.Value?.DeepClone();
                Log("room " + room.Name + " open=" + room.Open + " visible=" + room.Visible + " props=" + room.Props.ToJsonString());
                ToOthers(room, c, new JsonObject { ["t"] = "room", ["open"] = room.Open, ["visible"] = room.Visible, ["props"] = room.Props.DeepClone() });
                LobbyChanged();
                break;
            case "setMaster":
            {
                if (room == null) break;
                int a = (int)m["actor"];
                if (room.Actors.Any(x => x.Actor == a) && a != room.Master) SetMaster(room, a);
                break;
            }
            case "inst":
            case "destroy":
            case "ser":
                if (room == null) break;
                m["actor"] = c.Actor;
                if (t == "inst")
                {
                    room.Cache.Add(m);
                    Log("room " + room.Name + " actor " + c.Actor + " instantiates " + Str(m, "prefab") + " view " + m["view"]);
                }
                else if (t == "destroy")
                {
                    room.Cache.RemoveAll(x => (int)x["view"] == (int)m["view"]);
                    Log("room " + room.Name + " actor " + c.Actor + " destroys view " + m["view"]);
                }
                ToOthers(room, c, m);
                break;
            case "chatHello":
            {
                string user = Str(m, "user");
                if (string.IsNullOrEmpty(user)) { Log("conn " + c.Id + " chat refused: no user id"); c.W.BaseStream.Close(); break; }
                c.ChatUser = user;
                chatUsers[user] = c;
                Log("chat user " + user + " connected (conn " + c.Id + ")");
                Send(c, new JsonObject { ["t"] = "chatOk" });
                break;
            }
            case "pm":
            {
                if (c.ChatUser == null) break;
                string to = Str(m, "to");
                var pm = new JsonObject { ["t"] = "pm", ["from"] = c.ChatUser, ["to"] = to, ["msg"] = m["msg"]?.DeepClone() };
                Log("chat " + c.ChatUser + " -> " + to + (chatUsers.ContainsKey(to ?? "") ? "" : " (offline)"));
                if (to != null && chatUsers.TryGetValue(to, out Conn target) && target != c) Send(target, pm);
                Send(c, pm);
                break;
            }
            case "status":
                if (c.ChatUser == null) break;
                c.Status = (int)m["status"];
                bool gotMsg = m.ContainsKey("msg");
                if (gotMsg) { c.StatusMsg = m["msg"]?.DeepClone(); c.HasMsg = true; }
                Log("chat " + c.ChatUser + " status " + c.Status + (gotMsg ? " msg=" + (c.StatusMsg?.ToJsonString() ?? "null") : ""));
                NotifyWatchers(c.ChatUser, c.Status, gotMsg, c.StatusMsg);
                break;
            case "friends":
                if (c.ChatUser == null || !(m["ids"] is JsonArray ids)) break;
                foreach (JsonNode n in ids)
                {
                    string id = (string)n;
                    if (!watchers.TryGetValue(id, out var set)) watchers[id] = set = new HashSet<Conn>();
                    set.Add(c);
                    chatUsers.TryGetValue(id, out Conn f);
                    Send(c, StatusMsg(id, f == null ? 0 : f.Status, f != null && f.HasMsg, f?.StatusMsg));
                }
                Log("chat " + c.ChatUser + " added friends " + ids.ToJsonString());
                break;
            default:
                Log("conn " + c.Id + " unknown message " + t);
                break;
        }
    }

    static bool Full(Room r) { return r.Max > 0 && r.Actors.Count >= r.Max; }

    static JsonObject Fail(string t, int code, string msg) { return new JsonObject { ["t"] = t, ["code"] = code, ["msg"] = msg }; }

    static JsonObject ActorInfo(Conn a) { return new JsonObject { ["id"] = a.Actor, ["name"] = a.Name, ["userId"] = a.UserId }; }

    static JsonObject StatusMsg(string user, int status, bool gotMsg, JsonNode msg)
    {
        return new JsonObject { ["t"] = "status", ["user"] = user, ["status"] = status, ["gotMsg"] = gotMsg, ["msg"] = gotMsg ? msg?.DeepClone() : null };
    }

    static void NotifyWatchers(string user, int status, bool gotMsg, JsonNode msg)
    {
        if (!watchers.TryGetValue(user, out var set)) return;
        string line = StatusMsg(user, status, gotMsg, msg).ToJsonString();
        foreach (Conn w in set) Send(w, line);
    }

    static void Join(Conn c, Room r, bool created)
    {
        c.InLobby = false;
        c.Room = r;
        c.Actor = r.NextActor++;
        r.Actors.Add(c);
        if (r.Actors.Count == 1) r.Master = c.Actor;
        var actors = new JsonArray();
        foreach (Conn a in r.Actors) actors.Add(ActorInfo(a));
        Send(c, new JsonObject
        {
            ["t"] = "joined", ["room"] = r.Name, ["props"] = r.Props.DeepClone(), ["open"] = r.Open, ["visible"] = r.Visible,
            ["max"] = r.Max, ["me"] = c.Actor, ["master"] = r.Master, ["actors"] = actors, ["created"] = created
        });
        foreach (JsonObject ev in r.Cache) Send(c, ev);
        Log("room " + r.Name + " actor " + c.Actor + " (" + c.Name + ") joined, " + r.Actors.Count + " players");
        ToOthers(r, c, new JsonObject { ["t"] = "actorJoined", ["actor"] = ActorInfo(c) });
        LobbyChanged();
    }

    static void Leave(Conn c)
    {
        Room r = c.Room;
        if (r == null) return;
        c.Room = null;
        r.Actors.Remove(c);
        // The leaving actor's cached instantiations are always purged here, since create reads no
        // cleanup option, whereas Photon's RoomOptions.CleanupCacheOnLeave set to false keeps them
        // in the room.
        r.Cache.RemoveAll(x => (int)x["actor"] == c.Actor);
        Log("room " + r.Name + " actor " + c.Actor + " (" + c.Name + ") left, " + r.Actors.Count + " players");
        if (r.Actors.Count == 0)
        {
            rooms.Remove(r);
            Log("room " + r.Name + " removed");
        }
        else
        {
            ToOthers(r, c, new JsonObject { ["t"] = "actorLeft", ["actor"] = c.Actor });
            if (r.Master == c.Actor) SetMaster(r, r.Actors.Min(x => x.Actor));
        }
        LobbyChanged();
    }

    static void SetMaster(Room r, int actor)
    {
        r.Master = actor;
        Log("room " + r.Name + " master is actor " + actor);
        ToOthers(r, null, new JsonObject { ["t"] = "master", ["actor"] = actor });
    }

    static JsonArray RoomList()
    {
        var list = new JsonArray();
        foreach (Room r in rooms.Where(x => x.Visible))
            list.Add(new JsonObject { ["name"] = r.Name, ["count"] = r.Actors.Count, ["max"] = r.Max, ["open"] = r.Open });
        return list;
    }

    static void LobbyChanged()
    {
        string line = new JsonObject { ["t"] = "rooms", ["rooms"] = RoomList() }.ToJsonString();
        foreach (Conn c in conns) if (c.InLobby) Send(c, line);
    }

    static void Drop(Conn c)
    {
        if (!conns.Remove(c)) return;
        Leave(c);
        c.InLobby = false;
        foreach (var set in watchers.Values) set.Remove(c);
        if (c.ChatUser != null && chatUsers.TryGetValue(c.ChatUser, out Conn cur) && cur == c)
        {
            chatUsers.Remove(c.ChatUser);
            Log("chat user " + c.ChatUser + " offline");
            NotifyWatchers(c.ChatUser, 0, false, null);
        }
        Log("conn " + c.Id + " closed");
    }
}
