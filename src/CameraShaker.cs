/*
 * Shakes the attached transform for about 0.2 seconds by offsetting it along sine and cosine
 * waves, then restores its local position.
 */
using System.Collections;

using UnityEngine;

public class CameraShaker: MonoBehaviour
{
  
  public CameraShaker() {}

  public void ShakeTheCamera() {
	StartCoroutine(Shake());
  }

	private IEnumerator Shake() {
		// values for shaking
		Vector3  originalPos = transform.localPosition;
		float ll = 0.2f;
		float slx = 0.07f;
		float sly = 0.08f;
		float t = 0;
		float intensity = 0.1f;


		Vector3 np = transform.localPosition;
		while (t < ll) {
			t += Time.deltaTime;
			// Amplitude is 0.1. The x offset completes a cycle every 0.07 s and y every 0.08 s, so
			// over 0.2 s x swings about three times.
			float dx = intensity * Mathf.Sin(2 * Mathf.PI * t / slx);
			float dy = intensity * Mathf.Cos(2 * Mathf.PI * t / sly);

			np.x = originalPos.x + dx;
			np.y = originalPos.y + dy;
			transform.position = np;
			yield return null;
		}
	  transform.localPosition = originalPos;
	}
}
