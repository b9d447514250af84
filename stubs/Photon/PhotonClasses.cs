// Stand-in for Photon Unity Networking (PUN) classes the game uses: PhotonPlayer, RoomInfo, Room,
// RoomOptions, TypedLobby, PhotonView, PhotonStream, PhotonMessageInfo, Photon.MonoBehaviour,
// Photon.PunBehaviour and ExitGames.Client.Photon's Hashtable, DebugLevel and ConnectionProtocol.
// PhotonNetwork (PhotonNetwork.cs) keeps the state and talks to the stand-in server.
using System.Collections.Generic;
using ExitGames.Client.Photon;

namespace ExitGames.Client.Photon
{
    /// <summary>Photon's Hashtable: a missing key reads as null.</summary>
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { object v; return TryGetValue(key, out v) ? v : null; }
            set { base[key] = value; }
        }
    }

    /// <summary>
    /// Only two levels; Photon's DebugLevel also has OFF, INFO and ALL.
    /// </summary>
    public enum DebugLevel : byte { ERROR = 1, WARNING = 2 }

    /// <summary>
    /// Tcp only; Photon's enum also has Udp, its default.
    /// </summary>
    public enum ConnectionProtocol : byte { Tcp = 1 }
}

public class NetworkingPeer
{
    public ConnectionProtocol UsedProtocol { get { return ConnectionProtocol.Tcp; } }
}

/// <summary>
/// Empty here, while PUN's TypedLobby carries a lobby name and a lobby type.
/// </summary>
public class TypedLobby
{
}

public class RoomOptions
{
    public Hashtable CustomRoomProperties;
    public bool IsOpen = true;
    public bool IsVisible = true;
    public byte MaxPlayers;
}

public class PhotonPlayer
{
    public int ID { get; internal set; }
    public string name { get; internal set; }
    public string userId { get; internal set; }

    internal PhotonPlayer(int id, string name, string userId)
    {
        ID = id;
        this.name = name;
        this.userId = userId;
    }

    public bool isMasterClient
    {
        get { return PhotonNetwork.room != null && PhotonNetwork.room.masterId == ID; }
    }

    public override bool Equals(object obj) { return obj is PhotonPlayer p && p.ID == ID; }

    public override int GetHashCode() { return ID; }

    public override string ToString() { return "#" + ID.ToString("00") + " '" + name + "'"; }
}

public class RoomInfo
{
    internal int count, maxPlayers;
    internal bool isOpen = true, isVisible = true;

    public string name { get; internal set; }
    public virtual int playerCount { get { return count; } }

    public override string ToString() { return "Room: '" + name + "' " + playerCount + "/" + maxPlayers; }
}

public class Room : RoomInfo
{
    internal readonly Dictionary<int, PhotonPlayer> actors = new Dictionary<int, PhotonPlayer>();
    internal int masterId;

    public override int playerCount { get { return actors.Count; } }
    public Hashtable customProperties { get; internal set; }

    public bool open
    {
        get { return isOpen; }
        set { if (isOpen != value) { isOpen = value; PhotonNetwork.SendRoomSetting(this, "open", value); } }
    }

    public bool visible
    {
        get { return isVisible; }
        set { if (isVisible != value) { isVisible = value; PhotonNetwork.SendRoomSetting(this, "visible", value); } }
    }
}

/// <summary>
/// Identifies a networked object on every client of the room. The PUN client sets viewID and the
/// owner when it makes the object (before the object's Awake sees them, through Adopt).
/// </summary>
public class PhotonView : UnityEngine.MonoBehaviour
{
    public int viewID;
    internal int ownerId;
    internal bool mine;
    internal object[] lastSent;

    // Components of a copy being made by PhotonNetwork ask before the view was assigned.
    internal void Adopt()
    {
        if (viewID == 0 && PhotonNetwork.pendingViewId != 0 && !ReferenceEquals(gameObject, PhotonNetwork.pendingPrefab))
        {
            viewID = PhotonNetwork.pendingViewId;
            ownerId = PhotonNetwork.pendingOwner;
            mine = ownerId == PhotonNetwork.player.ID;
        }
    }

    public bool isMine { get { Adopt(); return mine; } }

    public PhotonPlayer owner { get { Adopt(); return PhotonNetwork.GetActor(ownerId); } }
}

public class PhotonStream
{
    readonly bool writing;
    internal readonly List<object> values;
    int next;

    internal PhotonStream(bool writing, List<object> values)
    {
        this.writing = writing;
        this.values = values ?? new List<object>();
    }

    public bool isWriting { get { return writing; } }

    public void SendNext(object obj)
    {
        if (!writing) { UnityEngine.Debug.LogError("PhotonStream.SendNext on a reading stream"); return; }
        values.Add(obj);
    }

    public object ReceiveNext()
    {
        if (writing) { UnityEngine.Debug.LogError("PhotonStream.ReceiveNext on a writing stream"); return null; }
        return next < values.Count ? values[next++] : null;
    }
}

public struct PhotonMessageInfo
{
    public readonly PhotonPlayer sender;
    public readonly PhotonView photonView;

    internal PhotonMessageInfo(PhotonPlayer sender, PhotonView view)
    {
        this.sender = sender;
        photonView = view;
    }

    public override string ToString() { return "[PhotonMessageInfo: Sender='" + sender + "' View=" + (photonView == null ? 0 : photonView.viewID) + "]"; }
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
    }

    /// <summary>PUN's callbacks as overridable methods; PhotonNetwork raises them by name.</summary>
    public class PunBehaviour : MonoBehaviour
    {
        public virtual void OnConnectedToMaster() { }
        public virtual void OnFailedToConnectToPhoton(DisconnectCause cause) { }
        public virtual void OnConnectionFail(DisconnectCause cause) { }
        public virtual void OnDisconnectedFromPhoton() { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
        public virtual void OnMasterClientSwitched(PhotonPlayer newMasterClient) { }
        public virtual void OnPhotonInstantiate(PhotonMessageInfo info) { }
    }
}
