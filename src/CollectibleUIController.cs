/*
 * Lays out the active power-up progress indicators in a column starting at the top right of the
 * view. Each activation adds an indicator to the visible list. Update drops indicators whose item
 * has run out and, only when the list has changed, repositions the rest downward from the start
 * point in list order.
 */
using System.Collections.Generic;
using UnityEngine;

public class CollectibleUIController: MonoBehaviour {
  public CollectibleProgressController shield;
  public CollectibleProgressController wings;
  public CollectibleProgressController haste;
  public CollectibleProgressController scoreX2;

  private Vector3 initialPoint = new Vector3();
  private float dy = 1.7f;
  private UpgradesManager um;
  private List<CollectibleProgressController> visible = new List<CollectibleProgressController>();
  private Vector3 current;
  private bool isVisibleCountChanged;

  public CollectibleUIController() {
  }

  public void Awake() {
    // Half the view width, from orthographic size and aspect. Size 5 at 1920 by 1080 gives about
    // 8.89, so the column starts at x 7.89, y 6.
    float w = Camera.main.orthographicSize * ((float)Screen.width / (float)Screen.height);

    um = GetComponent<UpgradesManager>();
    initialPoint.x = w - 1;
    initialPoint.y = 6;

    shield.gameObject.SetActive(false);
    wings.gameObject.SetActive(false);
  }
  
  public void Update() {
    for (int i = visible.Count - 1; 0 <= i; i--) {
      if (!visible[i].ItemActive()) {
        visible.RemoveAt(i);
        isVisibleCountChanged = true;
      }
    }

    if (isVisibleCountChanged) {
      current = initialPoint;
      for (int i = 0; i < visible.Count; i++) {
        visible[i].transform.position = current;
        // Each following indicator sits 1.7 units lower.
        current.y -= dy;
      }
      isVisibleCountChanged = false;
    }
  }

  private void ActivateItem(CollectibleProgressController cpc, float time, float duration) {
    cpc.ActivateItem(time, duration);

    // Reactivating an item that is already listed refreshes it without changing the layout.
    if (!visible.Contains(cpc)) {
      visible.Add(cpc);
      isVisibleCountChanged = true;
    }
  }

  /// <summary>
  /// A negative time means the full upgraded duration. Otherwise the given time is used, measured
  /// against the same full duration.
  /// </summary>
  public void ActivateShield(float time = -1) {
    ActivateItem(shield, 
                 time < 0 ? um.GetShieldDurationInSeconds() : time,
                 um.GetShieldDurationInSeconds());
  }

  public void ActivateWings(float time = -1) {
    ActivateItem(wings,
                 time < 0 ? um.GetWingsDurationInSeconds() : time,
                 um.GetWingsDurationInSeconds());
  }

  public void ActivateHaste(float time = -1) {
    ActivateItem(haste,
                 time < 0 ? um.GetHasteDurationInSeconds() : time,
                 um.GetHasteDurationInSeconds());
  }

  public void ActivateScore(float time = -1) {
    ActivateItem(scoreX2,
                 time < 0 ? um.GetScoreDurationInSeconds() : time,
                 um.GetScoreDurationInSeconds());
  }

  public void NewGame() {
    shield.NewGame();
    wings.NewGame();
    haste.NewGame();
    scoreX2.NewGame();
  }

  public void ResetAll() {
    NewGame();
  }
}
