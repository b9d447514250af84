using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps placeholder players by id, parented under this object.
/// </summary>
public class DummyPlayers : MonoBehaviour {
	public delegate void DummyPlayerAdded();

	public DummyPlayerAdded DummyPlayerAddedCallback;

	private Dictionary<string, GameObject> dummies = new Dictionary<string, GameObject>();

	public void AddDummyPlayer(string id, GameObject player){
		// A duplicate id keeps the first entry and destroys the new object, which no removal would
		// reach; the callback still fires.
		if (dummies.ContainsKey (id)) {
			print ("DUMMY ALREADY ADDED: " + id);
			Destroy (player);
			print ("all dummies: ");
			foreach (string key in dummies.Keys) {
				print (key);
			}
		} else {
			dummies.Add (id, player);
		}
		player.transform.parent = transform;
		if (DummyPlayerAddedCallback != null) {
			DummyPlayerAddedCallback ();
		}
	}

	public bool HasPlayer(string id){
		return dummies.ContainsKey (id);
	}

	public GameObject GetPlayer(string id){
		// Throws KeyNotFoundException for an unknown id; check HasPlayer first.
		return dummies [id];
	}

	public void RemoveAllDummyPlayers(){
		foreach (var player in dummies.Values) {
			Destroy (player);
		}
		dummies.Clear ();
	}
}
