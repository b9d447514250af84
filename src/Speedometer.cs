/*
 * Draws a signed speed as two fill bars pinned near the left edge of the view. Awake stores the
 * shared instance, then places, zeroes and hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class Speedometer: MonoBehaviour {
	public static Speedometer s;
	[SerializeField]
	private Image plusSpeed;
	[SerializeField]
	private Image minusSpeed;
	[SerializeField]
	private Text speedText;
	
	public void Awake() {
		s = this;
		
		CalcPosition();
		Reset();
		speedText.text = Texts.Speedometer;
		
		Hide();
	}
	
	public void Update() {
		if(Controller.c.isScalableMode) {
			CalcPosition();
		}
	}
	
	private void CalcPosition() {
		// Gives half the visible width; size 5 at 1920x1080 gives about 8.89, so x is about -8.49.
		float cameraWidth = Camera.main.orthographicSize * ((float)Screen.width / (float)Screen.height);
		transform.position = new Vector3(-cameraWidth + 0.4f, 6f, transform.position.z);
	}
	
	public void Reset() {
		SetSpeed(0f);
	}
	
	public void SetSpeed(float speed) {
		if(0 < speed) {
			plusSpeed.fillAmount = speed;
			minusSpeed.fillAmount = 0;
		} else {
			plusSpeed.fillAmount = 0;
			// Zero also lands here and empties both bars.
			minusSpeed.fillAmount = -speed;
		}
	}
	
	public void Show() {
		gameObject.SetActive(true);
		Reset();
	}
	
	public void Hide() {
		gameObject.SetActive(false);
	}
}
