/*
 * Slides the object horizontally between minx-delta and maxx+delta. It is driven by
 * GameTime.TotalTime rather than frame time, so all sliders share one phase; Start only sets the
 * local y.
 */
using UnityEngine;

public class LeftRightSlider : MonoBehaviour {
	Vector3 cp = Vector3.zero;
	Vector3 sp = Vector3.zero;
	Vector3 ep = Vector3.zero;
	public float minx = -.9f, maxx = .9f;
	private float period = 1f;
	private float delta = .5f;

	public void Start () {
		cp.x = minx;
		cp.y = transform.localPosition.y;
		sp.y = cp.y;
		sp.x = minx-delta;
		ep.y = cp.y;
		ep.x = maxx+delta;
		transform.localPosition = cp;
	}
	
	public void Update () {
		int count = (int)(GameTime.TotalTime / period);
		bool increment = (0 == count % 2);
		// yoff is the fraction into the current one-second leg. For example, TotalTime 2.3 gives
		// count 2, an even leg, so the object is 30% of the way from the left end.
		float yoff = GameTime.TotalTime - count * period;
		if(increment) {
			cp = Vector3.Lerp(sp, ep, yoff);
		} else {
			cp = Vector3.Lerp(ep, sp, yoff);
		}
		transform.localPosition = cp;
	}
}
