/*
 * Gives the haste speed multiplier. It rises from 1 to 1.5 over the first second, holds at 1.5,
 * then falls back to 1 over the final second; for example, it is 1.25 half a second in.
 */
using UnityEngine;

public class HasteCollectibleProgressController : CollectibleProgressController
{

	private const float TRANSITION_TIME = 1f;
	private const float FACTOR = 1.5f;

	public HasteCollectibleProgressController()
	{
	}

	public float GetSpeedFactor()
	{
		if(duration - TimeLeft < TRANSITION_TIME)
		{
			return Mathf.Lerp(FACTOR, 1f, (1f - (duration - TimeLeft)/TRANSITION_TIME));
		}
		else if(TimeLeft < TRANSITION_TIME)
		{
			return Mathf.Lerp(1f, FACTOR, TimeLeft/TRANSITION_TIME);
		}

		return FACTOR;
	}
}
