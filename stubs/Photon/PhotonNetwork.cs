// Stand-in for Photon Unity Networking's PhotonNetwork: connects over TCP to the stand-in server
// (stubs/PhotonServer) at ServerAddress, pumps its messages on each EngineHost.FrameStart and raises
// PUN's callbacks by name on the active MonoBehaviours. Rooms, lobby list, players, master client,
// networked Instantiate/Destroy and OnPhotonSerializeView (every 6th frame) go through the server;
// offline mode keeps a local room.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using ExitGames.Client.Photon;
using UnityEngine;

public static class PhotonNetwork
{
    /// <summary>"host:port" of the stand-in server; the start sets it from --server.</summary>
    public static string ServerAddress = "127.0.0.1:5055";

    public static readonly NetworkingPeer networkingPeer = new NetworkingPeer();

    static Wire wire;
    static bool welcomed, lobby, joining, leaving, offline;
    static readonly PhotonPlayer local = new PhotonPlayer(-1, "", null);
    static Room current, leftRoom;   // leftRoom: the one being left, still readable as PUN's room until the server confirms
    static RoomInfo[] roomList = new RoomInfo[0];
    static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
    static readonly Dictionary<Type, MethodInfo> serializers = new Dictionary<Type, MethodInfo>();
    static readonly List<string> later = new List<string>();
    static int lastViewNumber, frames, awaiting;
    internal static int pendingViewId, pendingOwner;
    internal static GameObject pendingPrefab;

    static PhotonNetwork()
    {
        EngineHost.FrameStart += Pump;
    }

    public static string playerName
    {
        get { return local.name; }
        set
        {
            if (local.name == value) return;
            local.name = value ?? "";
            if (wire != null) wire.Send(new JsonObject { ["t"] = "name", ["name"] = local.name });
        }
    }

    public static bool offlineMode
    {
        get { return offline; }
        set
        {
            if (offline == value) return;
            if (value && wire != null) DropWire();
            if (current != null) LeaveLocally();
            offline = value;
        }
    }

    public static ConnectionState connectionState
    {
        get { return offline || welcomed ? ConnectionState.Connected : wire != null ? ConnectionState.Connecting : ConnectionState.Disconnected; }
    }

    public static bool insideLobby { get { return lobby && !offline; } }
    public static bool inRoom { get { return current != null; } }
    public static Room room { get { return current ?? leftRoom; } }
    public static PhotonPlayer player { get { return local; } }

    public static PhotonPlayer[] playerList
    {
        get { return current == null ? new[] { local } : current.actors.Values.OrderBy(p => p.ID).ToArray(); }
    }

    public static PhotonPlayer[] otherPlayers
    {
        get { return current == null ? new PhotonPlayer[0] : current.actors.Values.Where(p => p != local).OrderBy(p => p.ID).ToArray(); }
    }

    public static PhotonPlayer masterClient { get { PhotonPlayer p = null; if (room != null) room.actors.TryGetValue(room.masterId, out p); return p; } }

    public static bool isMasterClient { get { return offline || (current != null && current.masterId == local.ID); } }

    internal static PhotonPlayer GetActor(int id)
    {
        PhotonPlayer p = null;
        if (current != null) current.actors.TryGetValue(id, out p);
        return p;
    }

    /// <summary>
    /// gameVersion is ignored, so clients of different versions meet, while PUN uses it to keep
    /// them apart.
    /// </summary>
    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (offline || wire != null)
        {
            Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + connectionState);
            return false;
        }
        wire = Wire.Open(ServerAddress);
        if (wire.Error != null) Debug.LogWarning("Photon: cannot connect to " + ServerAddress + ": " + wire.Error);
        Request(new JsonObject { ["t"] = "hello", ["name"] = local.name });
        return true;
    }

    public static void Disconnect()
    {
        if (offline)
        {
            offline = false;
            if (current != null) LeaveLocally();
        }
        else if (wire != null) DropWire();
        else return;
        later.Add("OnDisconnectedFromPhoton");
    }

    public static bool JoinLobby()
    {
        if (!welcomed || current != null || joining)
        {
            Debug.LogWarning("JoinLobby() failed: not connected to the master server (state " + connectionState + (current != null || joining ? ", in a room" : "") + ")");
            return false;
        }
        Request(new JsonObject { ["t"] = "lobby" });
        return true;
    }

    public static RoomInfo[] GetRoomList() { return (RoomInfo[])roomList.Clone(); }

    public static bool CreateRoom(string roomName) { return CreateRoom(roomName, null, null); }

    /// <summary>
    /// The typed lobby is ignored, while PUN would list the room in that lobby.
    /// </summary>
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        roomOptions = roomOptions ?? new RoomOptions();
        if (offline)
        {
            if (current != null) { Debug.LogWarning("CreateRoom failed: already in a room"); return false; }
            EnterOfflineRoom(roomName ?? "offline room", roomOptions);
            return true;
        }
        if (!CanJoin("CreateRoom")) return false;
        Request(new JsonObject
        {
            ["t"] = "create", ["room"] = roomName, ["props"] = Codec.EncodeProps(roomOptions.CustomRoomProperties),
            ["open"] = roomOptions.IsOpen, ["visible"] = roomOptions.IsVisible, ["max"] = (int)roomOptions.MaxPlayers
        });
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        if (offline) return CreateRoom(roomName);
        if (!CanJoin("JoinRoom")) return false;
        Request(new JsonObject { ["t"] = "join", ["room"] = roomName });
        return true;
    }

    public static bool JoinRandomRoom()
    {
        if (offline) return CreateRoom(null);
        if (!CanJoin("JoinRandomRoom")) return false;
        Request(new JsonObject { ["t"] = "random" });
        return true;
    }

    static void Request(JsonObject message)
    {
        awaiting++;
        wire.Send(message);
    }

    static bool CanJoin(string what)
    {
        if (welcomed && current == null && !joining)
        {
            joining = true;
            return true;
        }
        Debug.LogWarning(what + " failed: " + (welcomed ? "already in or joining a room" : "not connected (state " + connectionState + ")"));
        return false;
    }

    public static bool LeaveRoom()
    {
        if (offline)
        {
            if (current == null) return false;
            LeaveLocally();
            EngineHost.Broadcast("OnLeftRoom");
            return true;
        }
        if (current == null && !joining)
        {
            Debug.LogWarning("LeaveRoom() failed: not in a room");
            return false;
        }
        leftRoom = current;
        LeaveLocally();
        joining = false;
        leaving = true;
        Request(new JsonObject { ["t"] = "leave" });
        return true;
    }

    public static bool SetMasterClient(PhotonPlayer masterClientPlayer)
    {
        if (offline || current == null || !isMasterClient || masterClientPlayer == null) return false;
        wire.Send(new JsonObject { ["t"] = "setMaster", ["actor"] = masterClientPlayer.ID });
        return true;
    }

    internal static void SendRoomSetting(Room r, string key, bool value)
    {
        if (r == current && !offline && welcomed && !leaving)
            wire.Send(new JsonObject { ["t"] = "setRoom", [key] = value });
    }

    /// <summary>
    /// The group is sent with the object but never used to filter messages, unlike PUN's interest
    /// groups.
    /// </summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
    {
        if (current == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room.");
            return null;
        }
        int id = local.ID * 1000 + ++lastViewNumber;
        GameObject go = Spawn(prefabName, position, rotation, id, local.ID);
        if (go != null && !offline)
            wire.Send(new JsonObject
            {
                ["t"] = "inst", ["view"] = id, ["prefab"] = prefabName, ["group"] = group,
                ["pos"] = new JsonArray(position.x, position.y, position.z),
                ["rot"] = new JsonArray(rotation.x, rotation.y, rotation.z, rotation.w)
            });
        return go;
    }

    static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, int id, int owner)
    {
        var prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder.");
            return null;
        }
        if (prefab.GetComponent<PhotonView>() == null) prefab.AddComponent<PhotonView>();
        GameObject go;
        pendingViewId = id;
        pendingOwner = owner;
        pendingPrefab = prefab;
        try { go = UnityEngine.Object.Instantiate(prefab, position, rotation); }
        finally { pendingViewId = 0; pendingPrefab = null; }
        var view = go.GetComponent<PhotonView>();
        view.viewID = id;
        view.ownerId = owner;
        view.mine = owner == local.ID;
        view.lastSent = null;
        views[id] = view;
        // A prefab kept inactive outside the scene still gives a live copy, as a Unity prefab does.
        if (!go.activeSelf) go.SetActive(true);
        EngineHost.SendTo(go, "OnPhotonInstantiate", new PhotonMessageInfo(GetActor(owner), view));
        return go;
    }

    public static void Destroy(GameObject targetGo)
    {
        if (targetGo == null) return;
        var view = targetGo.GetComponent<PhotonView>();
        if (view != null && view.viewID != 0 && views.ContainsKey(view.viewID) && current != null)
        {
            if (!view.mine && !isMasterClient)
            {
                Debug.LogError("Failed to 'network-remove' GameObject. Client is neither owner nor master client. View " + view.viewID);
                return;
            }
            views.Remove(view.viewID);
            if (!offline) wire.Send(new JsonObject { ["t"] = "destroy", ["view"] = view.viewID });
        }
        UnityEngine.Object.Destroy(targetGo);
    }

    static void EnterOfflineRoom(string name, RoomOptions options)
    {
        current = new Room { name = name, maxPlayers = options.MaxPlayers, isOpen = options.IsOpen, isVisible = options.IsVisible, masterId = 1 };
        current.customProperties = options.CustomRoomProperties ?? new Hashtable();
        local.ID = 1;
        current.actors[1] = local;
        EngineHost.Broadcast("OnCreatedRoom");
        EngineHost.Broadcast("OnJoinedRoom");
    }

    // Leaving a room destroys every networked object of it on this client, as PUN does.
    static void LeaveLocally()
    {
        foreach (var v in views.Values)
            if (v != null) UnityEngine.Object.Destroy(v.gameObject);
        views.Clear();
        current = null;
        local.ID = -1;
        lastViewNumber = 0;
    }

    static void DropWire()
    {
        wire.Close();
        wire = null;
        welcomed = lobby = joining = leaving = false;
        leftRoom = null;
        awaiting = 0;
        roomList = new RoomInfo[0];
        if (current != null) LeaveLocally();
    }

    static void Pump()
    {
        frames++;
        if (later.Count > 0)
        {
            var calls = later.ToArray();
            later.Clear();
            foreach (string c in calls) EngineHost.Broadcast(c);
        }
        string line;
        Wire w;
        // Pump waits up to a second for each pending answer, so a frame can stall, while PUN's
        // dispatch never blocks.
        while ((w = wire) != null)
        {
            if (!w.TryReceive(out line))
            {
                if (awaiting > 0 && w.WaitForLine(1000)) continue;
                awaiting = 0;
                break;
            }
            try { Handle(line); }
            catch (Exception e) { Debug.LogError("Photon: handling " + (line.Length > 200 ? line.Substring(0, 200) : line) + ": " + e); }
        }
        // Counted in frames, not in time as PUN's send rate is, so the rate follows the frame
        // rate.
        if (frames % 6 == 0) SerializeViews();
    }

    static readonly string[] Answers = { "welcome", "lobby", "joined", "createFailed", "joinFailed", "randomFailed", "left" };

    static void Handle(string line)
    {
        if (line[0] == '#')
        {
            bool wasConnected = welcomed;
            DropWire();
            if (wasConnected)
                EngineHost.Broadcast("OnConnectionFail", line == "#error" ? DisconnectCause.InternalReceiveException : DisconnectCause.DisconnectByServerLogic);
            else
                EngineHost.Broadcast("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
            EngineHost.Broadcast("OnDisconnectedFromPhoton");
            return;
        }
        JsonObject m = JsonNode.Parse(line).AsObject();
        string t = (string)m["t"];
        if (awaiting > 0 && Answers.Contains(t)) awaiting--;
        switch (t)
        {
            case "welcome":
                welcomed = true;
                EngineHost.Broadcast("OnConnectedToMaster");
                return;
            case "lobby":
            case "rooms":
                if (t == "rooms" && !lobby) return;
                roomList = ((JsonArray)m["rooms"]).Select(r => new RoomInfo
                {
                    name = (string)r["name"], count = (int)r["count"], maxPlayers = (int)r["max"], isOpen = (bool)r["open"]
                }).ToArray();
                if (t == "lobby")
                {
                    lobby = true;
                    EngineHost.Broadcast("OnJoinedLobby");
                }
                EngineHost.Broadcast("OnReceivedRoomListUpdate");
                return;
            case "joined":
                joining = false;
                if (leaving) return;
                EnterRoom(m);
                return;
            case "createFailed":
            case "joinFailed":
            case "randomFailed":
                joining = false;
                var codeAndMsg = new object[] { (short)(int)m["code"], (string)m["msg"] };
                EngineHost.Broadcast(t == "createFailed" ? "OnPhotonCreateRoomFailed" : t == "joinFailed" ? "OnPhotonJoinRoomFailed" : "OnPhotonRandomJoinFailed", (object)codeAndMsg);
                return;
            case "left":
                leaving = false;
                leftRoom = null;
                EngineHost.Broadcast("OnLeftRoom");
                EngineHost.Broadcast("OnConnectedToMaster");
                return;
        }
        if (current == null || leaving) return;   // room events of a room this client has left
        PhotonPlayer p;
        int actor = m["actor"] is JsonValue ? (int)m["actor"] : 0;
        switch (t)
        {
            case "actorJoined":
                p = NewActor(m["actor"]);
                current.actors[p.ID] = p;
                foreach (var v in views.Values) v.lastSent = null;   // the newcomer gets the current values
                EngineHost.Broadcast("OnPhotonPlayerConnected", p);
                break;
            case "actorLeft":
                if (!current.actors.TryGetValue(actor, out p)) break;
                current.actors.Remove(actor);
                foreach (var v in views.Values.Where(v => v.ownerId == actor).ToList())
                {
                    views.Remove(v.viewID);
                    if (v != null) UnityEngine.Object.Destroy(v.gameObject);
                }
                EngineHost.Broadcast("OnPhotonPlayerDisconnected", p);
                break;
            case "master":
                current.masterId = actor;
                EngineHost.Broadcast("OnMasterClientSwitched", GetActor(actor));
                break;
            case "name":
                if (current.actors.TryGetValue(actor, out p)) p.name = (string)m["name"];
                break;
            case "room":
                current.isOpen = (bool)m["open"];
                current.isVisible = (bool)m["visible"];
                current.customProperties = Codec.DecodeProps(m["props"]);
                break;
            case "inst":
            {
                int id = (int)m["view"];
                if (views.ContainsKey(id)) break;
                var pos = (JsonArray)m["pos"];
                var rot = (JsonArray)m["rot"];
                Spawn((string)m["prefab"], new Vector3((float)pos[0], (float)pos[1], (float)pos[2]),
                    new Quaternion((float)rot[0], (float)rot[1], (float)rot[2], (float)rot[3]), id, actor);
                break;
            }
            case "destroy":
            {
                PhotonView v;
                if (views.TryGetValue((int)m["view"], out v))
                {
                    views.Remove(v.viewID);
                    if (v != null) UnityEngine.Object.Destroy(v.gameObject);
                }
                break;
            }
            case "ser":
            {
                PhotonView v;
                if (!views.TryGetValue((int)m["view"], out v) || v == null) break;
                var values = ((JsonArray)m["vals"]).Select(Codec.Decode).ToList();
                CallSerialize(v, new PhotonStream(false, values), new PhotonMessageInfo(GetActor(actor), v));
                break;
            }
        }
    }

    static PhotonPlayer NewActor(JsonNode a)
    {
        return new PhotonPlayer((int)a["id"], (string)a["name"], (string)a["userId"]);
    }

    static void EnterRoom(JsonObject m)
    {
        lobby = false;
        roomList = new RoomInfo[0];
        current = new Room
        {
            name = (string)m["room"], isOpen = (bool)m["open"], isVisible = (bool)m["visible"], maxPlayers = (int)m["max"],
            masterId = (int)m["master"], customProperties = Codec.DecodeProps(m["props"])
        };
        local.ID = (int)m["me"];
        lastViewNumber = 0;
        foreach (JsonNode a in (JsonArray)m["actors"])
        {
            PhotonPlayer p = (int)a["id"] == local.ID ? local : NewActor(a);
            if (p == local) local.userId = (string)a["userId"];
            current.actors[p.ID] = p;
        }
        if ((bool)m["created"]) EngineHost.Broadcast("OnCreatedRoom");
        EngineHost.Broadcast("OnJoinedRoom");
    }

    // About ten times a second the owner's views write; what they write goes to the others
    // unless it is empty or the same as the last values sent.
    static void SerializeViews()
    {
        if (current == null || offline || !welcomed || leaving) return;
        foreach (int id in views.Keys.ToList())
        {
            PhotonView v = views[id];
            if (v == null) { views.Remove(id); continue; }
            if (!v.mine || !v.gameObject.activeInHierarchy) continue;
            var stream = new PhotonStream(true, null);
            CallSerialize(v, stream, new PhotonMessageInfo(local, v));
            // Empty or unchanged writes are never sent; there is no per-view synchronization
            // setting as in PUN.
            if (stream.values.Count == 0 || (v.lastSent != null && v.lastSent.SequenceEqual(stream.values))) continue;
            v.lastSent = stream.values.ToArray();
            var vals = new JsonArray();
            foreach (object o in stream.values) vals.Add(Codec.Encode(o));
            wire.Send(new JsonObject { ["t"] = "ser", ["view"] = id, ["vals"] = vals });
        }
    }

    static void CallSerialize(PhotonView view, PhotonStream stream, PhotonMessageInfo info)
    {
        // Every MonoBehaviour on the object that has OnPhotonSerializeView is called, not only the
        // view's observed components as in PUN.
        foreach (var c in view.gameObject.GetComponents<UnityEngine.MonoBehaviour>())
        {
            MethodInfo mi = Serializer(c.GetType());
            if (mi == null) continue;
            try { mi.Invoke(c, new object[] { stream, info }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }
    }

    static MethodInfo Serializer(Type type)
    {
        MethodInfo mi;
        if (serializers.TryGetValue(type, out mi)) return mi;
        for (Type t = type; t != null && mi == null; t = t.BaseType)
            mi = t.GetMethod("OnPhotonSerializeView", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                null, new[] { typeof(PhotonStream), typeof(PhotonMessageInfo) }, null);
        serializers[type] = mi;
        return mi;
    }
}
