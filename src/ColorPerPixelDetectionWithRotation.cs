/*
 * Kills the player when the player's position falls on an opaque pixel of this rotated sprite.
 * Each frame the player's position is turned about this object's position by the inverse of its
 * rotation. That lets the test use an axis-aligned box made from the scaled sprite extents. A
 * point inside the box is mapped to texture coordinates, and that pixel's alpha decides the crash.
 * The mapping treats the sprite as covering its whole texture, and GetPixel needs the texture to
 * be readable. Nothing is checked while there is no player or while the shield item is active.
 */
using UnityEngine;

public class ColorPerPixelDetectionWithRotation : MonoBehaviour {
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
		// Do not check if the player has an active shield
		if(c.collectibleUIController.shield.ItemActive()) return;

		float extentsX = sprite.bounds.extents.x * transform.localScale.x;
		float extentsY = sprite.bounds.extents.y * transform.localScale.y;
		// The player's z is dropped so the rotation and the box test work in the sprite's plane.
		Vector3 pos = new Vector3(c.playerController.transform.position.x, c.playerController.transform.position.y, 0f);
		// Undoing this object's rotation brings the player into the sprite's unrotated frame, so
		// the box tests below need no rotation of their own.
		Vector3 rotatedPlayerPos = RotateAround(pos, transform.position, Quaternion.Inverse(transform.rotation));
		if(transform.position.y - extentsY < rotatedPlayerPos.y) {
			if(transform.position.y + extentsY > rotatedPlayerPos.y) {
				if(transform.position.x - extentsX < rotatedPlayerPos.x) {
					if(transform.position.x + extentsX > rotatedPlayerPos.x) {
						// inside the box box.
						float factorX = ((rotatedPlayerPos.x - (transform.position.x - extentsX)) / (2f*extentsX));
						float factorY = ((rotatedPlayerPos.y - (transform.position.y - extentsY)) / (2f*extentsY));
						// The factors run from 0 at the box's lower-left corner toward 1 at its
						// upper-right. For example, a player at the centre gives 0.5, so coordX is
						// half the texture width. The strict inequalities above keep each factor
						// below 1, so the coordinates stay inside the texture.
						int coordX = (int)(factorX * texture.width);
						int coordY = (int)(factorY * texture.height);
						if(texture.GetPixel(coordX, coordY).a > .05f) { // Alpha is about 1 for black pixel and 0 for transparent pixel
							c.PlayerCrashedInMovingTile();
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Rotates point about pivot by moving it to the pivot's origin, applying the quaternion, then
	/// moving it back.
	/// </summary>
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
