/*
 * Holds a path piece's height, which TileProp sums into its tile height.
 */
using UnityEngine;

public class LineTileProp : MonoBehaviour {
    public float height = 5.12f;
}
