using UnityEngine;

public class CollectibleGenerator {
  // at this distance, the first collectible can be generated
  private const float FIRST_DISTANCE = 30f;
  // after one item is generated, next can be generated after this distance
  private const float MIN_DISTANCE = 60f;
  private float lastPos;
  private string[] collectibles = {
    "SHIELD",
    "WINGS",
    "HASTE",
    "SCORE_X2"
  };
  private int lastChosen = -1;
  public CollectibleGenerator() {}

  public void NewGame() {
    lastPos = 0;
    lastChosen = -1;
  }

  public string GenerateCollectible(float distance) {
    // A lastPos of 0 marks the start of a run: the first item needs more than 30, later ones more
    // than 60 since the previous.
    if (((lastPos == 0) && (FIRST_DISTANCE < distance)) ||
        (MIN_DISTANCE < distance - lastPos)) {
      lastPos = distance;
      int idx = -1;
      // Rerolls until the result differs from the last pick, so the same power-up never appears
      // twice in a row; this needs at least two entries.
      do {
        idx = Random.Range(0, collectibles.Length);
      } while (lastChosen == idx);
      lastChosen = idx;
      return collectibles[idx];
    }
    return null;
  }
}
