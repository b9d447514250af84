/*
 * Pools game objects by tag so items and tiles are reused instead of being created and destroyed.
 * Awake registers a template from the scene for each tag, switches it off and pairs it with an
 * empty stack. GetObject then pops a parked object or clones the template, and PutObject parks an
 * object on the stack named by its own tag. A tag must be registered before it is requested or
 * returned, because both lookups index the dictionaries directly and throw for an unknown tag.
 */
using System.Collections.Generic;
using UnityEngine;

public class Cache: MonoBehaviour {
    private Dictionary<string, Stack<GameObject>> cache;
    /// <summary>
    /// Inactive templates found in the scene. Clones are made from them, and PutObject restores
    /// their scale.
    /// </summary>
    private Dictionary<string, GameObject> originals;

    public Cache() {
        cache = new Dictionary<string, Stack<GameObject>>();
        originals = new Dictionary<string, GameObject>();
    }

    /// <summary>
    /// Each tag needs an active tagged object in the scene when Awake runs, and the object found
    /// becomes the template. A repeated tag makes Dictionary.Add throw.
    /// </summary>
    public void Awake() {
        AddOriginal("GEM");
        AddOriginal("GOLD_COIN");
        AddOriginal("CHAR");
        AddOriginal("PROG_CHAR");
        AddOriginal("SHIELD");
        AddOriginal("WINGS");
        AddOriginal("HASTE");
        AddOriginal("SCORE_X2");
        AddOriginal("TILE_0");
        AddOriginal("TILE_1");
        AddOriginal("TILE_2");
        AddOriginal("TILE_3");
        AddOriginal("TILE_4");
        AddOriginal("TILE_5");
        AddOriginal("TILE_6");
        AddOriginal("TILE_7");
        AddOriginal("TILE_8");
        AddOriginal("TILE_9");
        AddOriginal("TILE_10");
        AddOriginal("TILE_11");
        AddOriginal("TILE_12");
        AddOriginal("TILE_13");
        AddOriginal("TILE_14");
        AddOriginal("TILE_15");
        AddOriginal("TILE_16");
        AddOriginal("TILE_17");
        AddOriginal("TILE_18");
        AddOriginal("TILE_19");
        AddOriginal("TILE_20");
        AddOriginal("TILE_21");
        AddOriginal("TILE_22");
        AddOriginal("TILE_23");
        AddOriginal("TILE_24");
        AddOriginal("TILE_25");
        AddOriginal("TILE_26");
        AddOriginal("TILE_27");
        AddOriginal("TILE_28");
        AddOriginal("TILE_29");
        AddOriginal("MTILE_1");
        AddOriginal("MTILE_2");
        AddOriginal("MTILE_3");
        AddOriginal("MTILE_4");
        AddOriginal("MTILE_5");
        AddOriginal("MTILE_6");
        AddOriginal("MTILE_7");
        AddOriginal("MTILE_8");
        AddOriginal("MTILE_9");
        AddOriginal("MTILE_10");
        AddOriginal("MTILE_11");
        AddOriginal("MTILE_12");
        AddOriginal("MTILE_13");
        AddOriginal("MTILE_14");
        AddOriginal("MTILE_15");
        AddOriginal("MTILE_16");
        AddOriginal("MTILE_17");
        AddOriginal("MTILE_18");
        AddOriginal("MTILE_19");
        AddOriginal("MTILE_20");
        AddOriginal("MTILE_21");
        AddOriginal("MTILE_22");
        AddOriginal("MTILE_23");
        AddOriginal("MTILE_24");
        AddOriginal("MTILE_25");
        AddOriginal("MTILE_26");
    }


    public void AddOriginal(string tag) {
        // Returns null when no active object carries the tag, and SetActive in the overload then
        // throws.
        GameObject original = GameObject.FindGameObjectWithTag(tag);
        AddOriginal(tag, original);
    }

    public void AddOriginal(string tag, GameObject go) {
        // Deactivated so the template itself never shows or runs. Clones of it come out inactive,
        // and GetObject activates them.
        go.SetActive(false);
        originals.Add(tag, go);
        Stack<GameObject> stack = new Stack<GameObject>();
        cache.Add(tag, stack);
    }


    public bool HasObject(string tag) {
        return cache.ContainsKey(tag);
    }


    public GameObject GetObject(string tag) {
        Stack<GameObject> s = cache[tag];

        GameObject go;
        // Only fresh clones are parented to the cache. A popped object keeps whatever parent it
        // had when it was put back.
        if (s.Count == 0) {
            go = Instantiate(originals[tag]);
            go.transform.parent = transform;
        } else {
            go = s.Pop();
        }
        go.SetActive(true);
        // Position and rotation are reset in world space, so callers must place the object after
        // getting it.
        go.transform.position = Vector3.zero;
		go.transform.rotation = Quaternion.identity;
        return go;
    }

    public void PutObject(GameObject go) {
        // An object rescaled while in use comes back at the template's scale.
        go.transform.localScale = originals[go.tag].transform.localScale;
        Stack<GameObject> s = cache[go.tag];
        s.Push(go);
        go.SetActive(false);
    }

    public void PutObjects(GameObject[] objects) {
        for (int i = 0; i < objects.Length; i++) {
            PutObject(objects[i]);
        }
    }
}
