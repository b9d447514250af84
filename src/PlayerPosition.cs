/// <summary>
/// Immutable record of a player's finish: id, place and time.
/// </summary>
public class PlayerPosition {

	public string Id { get; private set; }
	public int Position { get; private set; }
	public float Time { get; private set; }

	public PlayerPosition(string id, int pos, float time) {
		Id = id;
		Position = pos;
		Time = time;
	}
}
