/*
 * No-internet dialog that adds nothing to DialogController, since its Start and Update are empty.
 */
using UnityEngine;

public class NoInternetConnection : DialogController {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
