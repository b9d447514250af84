/*
 * Holds one pooled collectible at its position and reports its pickup. The Add methods take an
 * object from the Cache, parent it here at zero local offset and hook its detector back to this
 * controller. ItemCollected reports a character or tag to Controller and returns the object to the
 * pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class CollectibleController: MonoBehaviour {
  private GameObject collectable;
  private Controller gc;
  private Cache cache;
  private CollectibleCharactersController ccc;
  private static Dictionary<string, int> pt;

	public CollectibleController() {
	}

	public void Awake() {
		cache = GameObject.FindGameObjectWithTag("GameController").GetComponent<Cache>();
		gc = GameObject.FindGameObjectWithTag("GameController").GetComponent<Controller>();
	}

  	public void ClearCollectable() {
		// Null-guarded, so clearing twice or clearing an empty slot does nothing.
		if (null != collectable) {
			cache.PutObject(collectable);
			collectable = null;
		}
	}

  public void AddGenericCollectable(string tag) {
    collectable = cache.GetObject(tag);
    collectable.transform.parent = transform;
    collectable.GetComponent<CollectibleColorPerPixelDetection>().SetCollectableController(this);
    collectable.transform.localPosition = Vector3.zero;
  }

  public void AddChar(char c) {
    collectable = cache.GetObject("CHAR");
    collectable.transform.parent = transform;
    ccc = collectable.GetComponent<CollectibleCharactersController>();
    ccc.GetCCPPD().SetCollectableController(this);
    collectable.transform.localPosition = Vector3.zero;
    ccc.SetChar(c);
  }

	public void ItemCollected() {
    // CHAR objects report their letter through the CollectibleCharactersController stored in
    // AddChar. Every other tag is reported as is.
    switch (collectable.tag) {
    case "CHAR":
      gc.DCCharCollected(ccc.GetChar());
      break;
    default:
      gc.GenericItemCollected(collectable.tag);
      break;
    }
    ClearCollectable();
	}
}
