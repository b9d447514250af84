using UnityEngine;

public class MyPlayerRotator : MonoBehaviour {
	
	public float speed = 1f;
	
	// Update is called once per frame
	public void Update () {
		// Scaling by deltaTime makes speed degrees per second at any frame rate.
		transform.Rotate(Vector3.forward, speed * Time.deltaTime);
	}
}
