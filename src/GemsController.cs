/*
 * Decides gem spawns as the player's distance grows, giving one random chance each time a distance
 * threshold is crossed between calls.
 */
using UnityEngine;

public class GemsController 
{
	private float lastPosition = 0;

	private float probFactor = 2;

	private float[] dist = { 25, 50, 75, 100, 135, 170, 205, 255, 310, 420 };
	private float[] prob = { 0.05F, 0.05F, 0.05F, 0.05F, 0.05F, 0.05F, 0.05F, 0.05F, 0.05F, 0.05F };
	private float nextProb = 0.04f;
	private float nextDist = 250;
	private float factor = 1;

	public GemsController ()
	{
	}

	public void NewGame()
	{
		lastPosition = 0;
		factor = 1;
	}

	/// <summary>
	/// Compares distance with the value from the previous call. If one call jumps over several
	/// thresholds, only the lowest one crossed gets a roll. For example, a previous value of 60 and
	/// a current value of 80 crosses 75 and succeeds with chance 0.05 × 2 = 0.1.
	/// </summary>
	public bool GenerateGem(float distance)
	{
		if(distance < dist[0])
		{
			lastPosition = distance;
			return false;
		}

		if(distance >= dist[dist.Length - 1])
		{
			//generisi prvu nakon prvog dela
			if(lastPosition < dist[dist.Length-1])
			{
				lastPosition = distance;
				return CreateGemWithProb(prob[dist.Length-1], distance);
			}
			else
			{
				// Past 420, thresholds repeat every 250 (670, 920, and so on) with chance 0.08;
				// factor advances whether or not a gem spawns.
				float f = dist[dist.Length-1] + factor * nextDist;

				if(distance > f && lastPosition < f)
				{
					factor++;

					lastPosition = distance;
					return CreateGemWithProb(nextProb, distance);
				}
			}

			lastPosition = distance;
			return false;
		}

		for(int i=0; i<dist.Length-1; i++)
		{
			if(distance > dist[i] && lastPosition < dist[i])
			{
				lastPosition = distance;

				return CreateGemWithProb(prob[i], distance);
			}
		}

		lastPosition = distance;
		return false;
	}

	private bool CreateGemWithProb(float prob, float dist)
	{
		return Random.value < prob * probFactor;
	}
}
