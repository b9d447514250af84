/*
 * Decides whether a gold coin should appear at a given run distance. The gap required between
 * coins depends on which distance band the run is in.
 */
using UnityEngine;

public class CoinsController {
  private float lastCoinsDistance = 0;

  private float[] atDist = { 
    30,
    80,
    140,
    200,
    300,
    450
  };
  
  private float[] afterDist = { 
    15,
    40,
    35,
    29,
    22,
    18
  };

  public CoinsController() {
  }

  public void NewGame() {
    lastCoinsDistance = 0;
  }

  public string GenerateCoin(float distance) {
    int dprop = 0;
    // From 450 on the last gap of 18 applies.
    if (atDist[atDist.Length - 1] <= distance) {
      dprop = afterDist.Length - 1;
    } else {
      for (int i = 0; i < atDist.Length; i++) {
        if (distance < atDist[i]) {
          dprop = i;
          break;
        }
      }
    }

    // Example: at distance 100 the first bound above it is 140 at index 2, so the gap is 35. With
    // the last coin at 60, 40 exceeds 35 and a coin is placed.
    if (afterDist[dprop] < distance - lastCoinsDistance) { 
      lastCoinsDistance = distance;
      return "GOLD_COIN";
    }

	return null;
  }
}
