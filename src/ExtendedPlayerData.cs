/// <summary>
/// Pairs a player's data with online and in-game status flags.
/// </summary>
public class ExtendedPlayerData {
	public PlayerData playerData { get; set; }
	public bool isOnline;
	public bool isInAGame;
}
