/*
 * A thin static wrapper over Unity PlayerPrefs, with plain, unhashed keys and no encryption.
 */
using System;
using UnityEngine;

public class RemotePlayerPrefs {

	public static void SetString (string key, string value) {
		PlayerPrefs.SetString(key, value);
	}

	public static string GetString (string key, string defaultValue="") {
		return PlayerPrefs.GetString(key, defaultValue);
	}

	public static void SetInt (string key, int value) {
		PlayerPrefs.SetInt(key, value);
	}

	public static int GetInt (string key, int defaultValue=0) {
		return PlayerPrefs.GetInt(key, defaultValue);
	}

	public static void SetFloat (string key, float value) {
		PlayerPrefs.SetFloat(key, value);
	}

	public static float GetFloat (string key, float defaultValue=0) {
		return PlayerPrefs.GetFloat(key, defaultValue);
	}

	public static void SetBool (string key, bool value) {
		// Bools are stored as the strings "true" and "false", not as ints.
		SetString(key, value ? "true" : "false");
	}

	public static bool GetBool (string key, bool defaultValue=false) {
		string val = PlayerPrefs.GetString(key, defaultValue ? "true" : "false");
		// Any stored string other than exactly "true" reads as false.
		return val.Equals("true");
	}

	public static bool HasKey (string key) {
		return PlayerPrefs.HasKey(key);
	}

	public static void Save () {
		PlayerPrefs.Save();
	}

}
