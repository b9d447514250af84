/*
 * At Start, registers every child Trail in the controller's cache under its tile tag plus
 * "_TRAIL". GetTrailForTile looks a trail up by that key and returns null when the tag has none.
 * Each child must carry a Trail component, because Start calls it without a null check.
 */
using UnityEngine;

public class TrailManager : MonoBehaviour {

    public static TrailManager tm;

    private static string TRAIL = "_TRAIL";

    public void Awake()
    {
        tm = this;
    }

    public void Start () {
	    for(int i = 0; i < transform.childCount; i++)
        {
            Trail t = transform.GetChild(i).gameObject.GetComponent<Trail>();
            Controller.c.GetCache().AddOriginal(t.GetTagForTrail() + TRAIL, t.gameObject);
        }
	}
	
    public Trail GetTrailForTile(string tag)
    {
        // For example, the tile tag Ground becomes the key Ground_TRAIL.
        string trailTag = tag + TRAIL;
        if(Controller.c.GetCache().HasObject(trailTag))
            return Controller.c.GetCache().GetObject(trailTag).GetComponent<Trail>();

        return null;
    }
}
