/*
 * Drifts a background item around the screen and scrolls it with the game. On the first Update it
 * measures the camera's world bounds, widened sideways, and places the item at a random point.
 * Each frame it steps toward nextPos at randSpeed and picks a new target once its heading changes.
 * While the controller reports movement, it also shifts down by the controller's step times
 * runFactor and respawns above once it falls below y = -2.
 */
using UnityEngine;

public class BackgroundItemControl : MonoBehaviour {

    public float runFactor = 1f;
    public float randSpeed = 0.5f;

    private bool isNotInitialized = true;
    private Vector3 minp;
    private Vector3 maxp;
    private float offset;

    private Vector3 nextPos;

	// Update is called once per frame
	public void Update () {
        // The bounds and the random start are computed once, on the first frame.
        if (isNotInitialized)
        {
            isNotInitialized = false;
            minp = Camera.main.ScreenToWorldPoint(Vector3.zero);
            maxp = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));

            // The second line uses the already widened minp, so the right margin ends up larger.
            // For a span of 0..8, minp becomes -2, and then maxp becomes 8 + 10/4 = 10.5.
            minp.x -= (maxp.x - minp.x) / 4;
            maxp.x += (maxp.x - minp.x) / 4;
            transform.position = new Vector3(Random.value * (maxp.x - minp.x) + minp.x, Random.value * (maxp.y - minp.y) + minp.y, 0);
            // Adds jitter of ±0.05 to the speed set in the inspector.
            randSpeed += Random.value * 0.1f - 0.05f;
        }

        // nextPos begins as the zero vector, so the first move heads toward the origin until a
        // target is chosen.
        Vector3 dir = (nextPos - transform.position).normalized;
        transform.position += dir * randSpeed * Time.deltaTime;
        CheckNextPosReached(dir);

        if (Controller.c.IsMoving)
        {
            float ds = Controller.c.GetDS() * runFactor;
            // offset builds up as a negative scroll total and shifts new targets down, so they
            // stay in the scrolled frame.
            offset -= ds;
            nextPos.y -= ds;
            transform.position = new Vector3(transform.position.x, transform.position.y - ds, 0);
            if (transform.position.y + 2 < 0)
            {
                // Respawns at a random x, at a height equal to the bounds' vertical span.
                transform.position = new Vector3(Random.value * (maxp.x - minp.x) + minp.x, maxp.y - minp.y, 0);
                offset = 0;
                RandomNextPos();
            }
        }
	}

    private void RandomNextPos()
    {
        nextPos = new Vector3(Random.value * (maxp.x - minp.x) + minp.x, Random.value * (maxp.y - minp.y) + minp.y + offset, 0);
    }

    private void CheckNextPosReached(Vector3 dir)
    {
        Vector3 dirnext = (nextPos - transform.position).normalized;

        // When the item overshoots nextPos, its direction flips and the difference exceeds 0.1,
        // which triggers a new random target.
        if (Mathf.Abs(dirnext.x - dir.x) > 0.1f || Mathf.Abs(dirnext.y - dir.y) > 0.1f)
            RandomNextPos();
    }

}
