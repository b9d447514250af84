using UnityEngine;

/// <summary>
/// On each PATH child of a tile: puts the player off the line when their position, within this
/// line's height, falls on a transparent pixel of the line sprite or beside the sprite. There is no
/// check with no player, while the wings are active or while the autopilot drives.
/// </summary>
public class ColorPerPixelDetection : MonoBehaviour {
	Controller c;
	Sprite sprite;
	Texture2D texture;
	void Awake () {
		c = GameObject.FindGameObjectWithTag("GameController").GetComponent<Controller>();
		sprite = GetComponent<SpriteRenderer>().sprite;
		texture = sprite.texture;
	}

	void Update () {
		if(CheckNoPlayer()) return;
		// Do not check if the player has active wings
		if(c.collectibleUIController.wings.ItemActive()) return;
		// The autopilot drives the player to the finish slots, which are beside the line
		if(c.playerController.autopilot.isOn) return;

		float extentsX = sprite.bounds.extents.x * transform.localScale.x;
		float extentsY = sprite.bounds.extents.y * transform.localScale.y;
		Vector3 pos = new Vector3(c.playerController.transform.position.x, c.playerController.transform.position.y, 0f);
		// The same mapping as ColorPerPixelDetectionWithRotation: the player is turned back by this
		// object's rotation about its centre, and the sprite is a box around that centre.
		Vector3 rotatedPlayerPos = RotateAround(pos, transform.position, Quaternion.Inverse(transform.rotation));
		// Only the line the player is over checks; the bottom edge belongs to this line and the top
		// edge to the next one, so stacked lines never both check one point.
		if(transform.position.y - extentsY <= rotatedPlayerPos.y) {
			if(transform.position.y + extentsY > rotatedPlayerPos.y) {
				bool isOnLine = false;
				if(transform.position.x - extentsX < rotatedPlayerPos.x) {
					if(transform.position.x + extentsX > rotatedPlayerPos.x) {
						// inside the box.
						float factorX = ((rotatedPlayerPos.x - (transform.position.x - extentsX)) / (2f*extentsX));
						float factorY = ((rotatedPlayerPos.y - (transform.position.y - extentsY)) / (2f*extentsY));
						int coordX = (int)(factorX * texture.width);
						int coordY = (int)(factorY * texture.height);
						isOnLine = texture.GetPixel(coordX, coordY).a > .05f; // Alpha is about 1 on the line and 0 on a transparent pixel
					}
				}
				if(!isOnLine) {
					c.PlayerOffLine();
				}
			}
		}
	}

	Vector3 RotateAround(Vector3 point, Vector3 pivot, Quaternion angle) {
		Vector3 result = point - pivot;
		result = angle * result;
		result += pivot;
		return result;
	}

	private bool CheckNoPlayer() {
		return null == c.playerController;
	}
}
