/// <summary>
/// Base for multiplayer modes, which decide how the lobby is shown and how rooms are joined or
/// created.
/// </summary>
public abstract class Multiplayer : UnityEngine.MonoBehaviour {
	public const string GAME = "GAME";

	private Controller gc;

	protected Controller gameController {
		get {
			// Looked up by the GameController tag on first use, then cached.
			if (null == gc) {
				gc = UnityEngine.GameObject.FindGameObjectWithTag ("GameController").GetComponent<Controller> ();
			}
			return gc;
		}
	}

	public abstract bool IsWithFriends ();

	public abstract void ShowLobby();

	public abstract void JoinRoom (string name = null);
	public abstract void CreateRoom ();
}
