/*
 * Per-tile data and collectible setup. Awake sums the heights of children tagged PATH into
 * TileHeight and picks one collectible slot at random. EnableCollectible and EnableChar fill only
 * that slot, while every common collectible gets the tag. OnEnable clears all collectibles before
 * running onEnableDelegate, so anything added before enabling is lost.
 */
using UnityEngine;

public class TileProp : MonoBehaviour {
	public delegate void OnEnableDelegate();
	public OnEnableDelegate onEnableDelegate = null;

	public CollectibleController[] collectibles = new CollectibleController[0];
    public CollectibleController[] commonCollectibles = new CollectibleController[0];
	public float TileHeight { get; private set; }
	public float StartsAtDistance { get; set; }
	private int selectedColl = 0;

	public bool CanHaveCollectables {
		get {
			return 0 < collectibles.Length;
		}
	}

	public void Awake() {
		for(int i=0 ; i < transform.childCount ; i++) {
			GameObject child = transform.GetChild(i).gameObject;
			// Each PATH child needs a LineTileProp; children with other tags add nothing.
			if("PATH".Equals(child.tag)) {
				TileHeight += child.GetComponent<LineTileProp>().height;
			}
		}
		// With zero or one slot, selectedColl stays 0; the choice is made once per object, not
		// once per enable.
		if(1 < collectibles.Length) {
			selectedColl = Random.Range(0, collectibles.Length);
		}
	}

	public void OnEnable() {
		if(CanHaveCollectables) {
			foreach(CollectibleController c in collectibles) {
				c.ClearCollectable();
			}
		}
        foreach (CollectibleController c in commonCollectibles) {
            c.ClearCollectable();
        }
		if(null != onEnableDelegate) {
			onEnableDelegate();
		}
	}

	public void EnableCollectible(string tag) {
		if(CanHaveCollectables) {
			collectibles[selectedColl].AddGenericCollectable(tag);
		}
	}

	public void EnableChar(char c) {
		if(CanHaveCollectables) {
			collectibles[selectedColl].AddChar(c);
		}
	}

    public void EnableAllCommonCollectibles(string tag) {
        for (int i = 0; i < commonCollectibles.Length; i++) {
            commonCollectibles[i].AddGenericCollectable(tag);
        }
    }
}
