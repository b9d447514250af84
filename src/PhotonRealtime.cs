/// <summary>Identifiers for custom authentication types. None means the usual user-id values are used. Everything else is a custom auth service.</summary>
public enum CustomAuthenticationType : byte {
    /// <summary>This "value" is equivalent to NOT setting an authType value for the auth-string.</summary>
    None = byte.MaxValue,

    /// <summary>Gameserver's Custom Authentication service. Set parameters like user and token via AddAuthParameter().</summary>
    Custom = 0,

    /// <summary>Steam's Custom Authentication service. Set token and ticket via AddAuthParameter(). Other parameters are not used.</summary>
	Steam = 1,

    /// <summary>Facebook's Custom Authentication service. Set token and ticket via AddAuthParameter(). Other parameters are not used.</summary>
	Facebook = 2,
}

/// <summary>Options for authentication modes.</summary>
public enum AuthModeOption
{
		/// <summary>
		/// These numbers identify the mode, so existing members must keep their values.
		/// </summary>
		Auth = 0,
		AuthOnce = 1,
		AuthOnceWss = 2,
}

/// <summary>Container for encryption data parameters.</summary>
public static class EncryptionDataParameters
{
    /// <summary>Key for encryption mode.</summary>
    public const byte Mode = 0;
    /// <summary>Key for first secret.</summary>
    public const byte Secret1 = 1;
    /// <summary>Key for second secret.</summary>
    public const byte Secret2 = 2;
}

/// <summary>Encryption modes.</summary>
public enum EncryptionMode : int
{
    /// <summary>
    /// Values are not consecutive (0 and 10), so compare by value, never by ordinal position.
    /// </summary>
    PayloadEncryption = 0,
    DatagramEncryption = 10,
}

/// <summary>
/// Codes are not in declaration order and 4 means none, not a region. They also differ from
/// CloudRegionFlag: au is code 5 but flag 1 &lt;&lt; 4, so never convert between the two by number.
/// </summary>
public enum CloudRegionCode : int
{
    /// <summary>Use for Europe (incl. Russia).</summary>
    eu = 0,

    /// <summary>Use for US East (Virginia).</summary>
    us = 1,

    /// <summary>Use for Asia (Singapore).</summary>
    asia = 2,

    /// <summary>Use for Japan (Tokyo).</summary>
    jp = 3,

    /// <summary>Use for Australia (This region is not fully functional yet).</summary>
    au = 5,

    /// <summary>Use for US West (San Jose).</summary>
    usw = 6,

    /// <summary>Use for South America (This region is not fully functional yet).</summary>
    sa = 7,

    /// <summary>Use for Canada (This region is not fully functional yet).</summary>
    cae = 8,

    /// <summary>Not set. Use default/home server.</summary>
    none = 4,
}

/// <summary>The CloudRegionFlag contains a specific region or some special values. The Best region (a.k.a. ping-mode) is automatically picked when values are combined with a + e.g. CloudRegion.eu+asia.</summary>
[System.Flags]
public enum CloudRegionFlag : int
{
    /// <summary>Use for Europe (including Russia).</summary>
    eu = 1 << 0,

    /// <summary>Use for US East (Virginia).</summary>
    us = 1 << 1,

    /// <summary>Use for Asia (Singapore).</summary>
    asia = 1 << 2,

    /// <summary>Use for Japan (Tokyo).</summary>
    jp = 1 << 3,

    /// <summary>Use for Australia (Melbourne). Note: Not fully functional yet. Final address may vary. Region is being developed.</summary>
    au = 1 << 4,

    /// <summary>Use for US West (San Jose).</summary>
    usw = 1 << 5,

    /// <summary>Use for South America (São Paulo). Europe (Paris) temporarily serves this region.</summary>
    sa = 1 << 6,

    /// <summary>Use for Canada (Montreal).</summary>
    cae = 1 << 7,
}

/// <summary>Internal connection states, TCP, Web, UDP.</summary>
public enum ConnectionState
{
    /// <summary>The connection can't be established or is not in use.</summary>
    Disconnected = 0,

    /// <summary>Estalishing connection with a server.</summary>
    Connecting = 1,

    /// <summary>Established connection with a server. No user is joined.</summary>
    Connected = 2,

    /// <summary>Disconnecting from the server (thisallows an error-callback first).</summary>
    Disconnecting = 3,

    /// <summary>Deprecated: This value is just not in use and will be removed.</summary>
    InitializingApplication = 4,
}

/// <summary>Affects which events are cached on the server per room and replayed for joining players.</summary>
/// <remarks>Caching is usually set when sending the event. For the Master Server, these options are set for a Room when it gets created.</remarks>
public enum EventCaching : byte
{
    /// <summary>Default value. Do not cache any messages (the server clears the cache of the group if this was set previously).</summary>
    DoNotCache = 0,

    /// <summary>Merges the new event's Custom Data Hashtables into one but does not change the order of events. [Not yet available]</summary>
    [System.ObsoleteAttribute()]
    MergeCache,

    /// <summary>Removes all cached events that have the same eventCode and target as this. This Replaces the event in the cache (not changing its order).</summary>
    [System.ObsoleteAttribute()]
    ReplaceCache,

    /// <summary>Removes all cached events with the same eventCode and target (player or group) as this command from the cache. The new event is not added to the cache.</summary>
    [System.ObsoleteAttribute()]
    RemoveCache,

    /// <summary>Adds a message to the cache that will be sent to joining users in that group. Does not remove older events.</summary>
    AddToRoomCache,

    /// <summary>Adds a message to the cache that will be sent to joining users. Is not specific to the caller/group. Does not remove older events.</summary>
    AddToRoomCacheGlobal,

    /// <summary>Remove an existing event from the cache, by the same group.</summary>
    RemoveFromRoomCache,

    /// <summary>Remove an existing event from the cache of an actor (by this actor).</summary>
    RemoveFromRoomCacheForActorsLeft,

    /// <summary>Increases the index of the sliced cache.</summary>
    SliceIncreaseIndex = 10,

    /// <summary>Sets the index of the sliced cache.</summary>
    SliceSetIndex = 11,

    /// <summary>Purges the cache slice with the given index.</summary>
    SlicePurgeIndex = 12,

    /// <summary>Purges the cache slices up to the given index.</summary>
    SlicePurgeUpToIndex = 13,
}

/// <summary>Cause of a client's disconnect. Use with LoadBalancingClient.IsDisconnectedByServerLogic(), LoadBalancingClient.IsDisconnectedByServerUserLimit(), LoadBalancingClient.IsDisconnectedByServerTimeout(), or LoadBalancingClient.IsDisconnectedByExceptionOnConnect().</summary>
public enum DisconnectCause
{
    /// <summary>
    /// Codes are neither sorted nor contiguous, so never rely on ranges or ordering. Existing
    /// values must stay unchanged.
    /// </summary>
    DisconnectByServerUserLimit = 1042,
    ExceptionOnConnect = 1023,
    /// <summary>An "active action" (should be any packet sent from client to server) is used as indicator that the client is still "alive". Everything else (like Ping) is just a reply to the server checks. This server timeout value can be configured in the Photon Server config, and by default is 10 seconds.</summary>
    DisconnectByServerTimeout = 1041,
    DisconnectByServerLogic = 1043,
    Exception = 1026,
    /// <summary>The Authentication step can have forced disconnects for numerous reasons: Some in direct relation to authentication, some are side effects of messed up connection and authentication flows.</summary>
    /// <remarks>Check the debug message for details.</remarks>
    InvalidAuthentication = 32767,
    /// <summary>
    /// 32757 and 32756 sit just below InvalidAuthentication, not beside the 10xx codes.
    /// </summary>
    MaxCcuReached = 32757,
    InvalidRegion = 32756,
    /// <summary>
    /// 1022 and 1023 are the lowest codes here, both raised while connecting.
    /// </summary>
    SecurityExceptionOnConnect = 1022,
    /// <summary>
    /// 1039 to 1043 cover timeouts, receive errors and server-side limits, with gaps between
    /// neighbours.
    /// </summary>
    DisconnectByClientTimeout = 1040,
    InternalReceiveException = 1039,
    /// <summary>Authentication ticket expired. Handle like regular DisconnectCause.InvalidAuthentication!</summary>
    AuthenticationTicketExpired = 32753,
}
