/*
 * Stores preferences in PlayerPrefs under MD5-hashed keys with DES-encrypted string values. Ints,
 * floats and bools are converted to and from strings around SetString and GetString. When no
 * hashed entry exists, reads fall back to plain PlayerPrefs under the unhashed key, so values
 * saved without this class can still be read.
 */
using System;
using UnityEngine;
using System.Security.Cryptography;
using System.Text;


public static class SecurePlayerPrefs {

	static char[] pass;

	/// <summary>
	/// Builds the password once per run from a fixed formula, so every run encrypts and decrypts
	/// with the same password.
	/// </summary>
	static SecurePlayerPrefs() {
		pass = new char[20];
		for (int i = 0; i < 20; ++i)
			pass [i] = (char)((i + 3) * 5);
	}

	public static void SetString(string key, string value) {
		DESEncryption enc = new DESEncryption();
		// The key is stored only as the 32 uppercase hex digits of its MD5 hash.
		string hashedKey = GenerateMD5 (key);
		string encryptedValue = enc.Encrypt(value, new string(pass));
		PlayerPrefs.SetString(hashedKey, encryptedValue);
	}
	
	public static string GetString (string key)
	{
		string input = GenerateMD5 (key);
		if (PlayerPrefs.HasKey (input))
		{
			DESEncryption enc = new DESEncryption();
			string cipherText = PlayerPrefs.GetString(input);
			string plainText;
			// The result of TryDecrypt is ignored, so a value that fails to decrypt comes back as
			// an empty string.
			enc.TryDecrypt(cipherText, new string(pass), out plainText);
			return plainText;
		}

		return PlayerPrefs.GetString(key); // First time saving
	}

	public static void SetInt (string key, int value) {
		SetString(key, Convert.ToString(value));
	}

	public static int GetInt(
		string key, 
		int defaultValue = 0
		)
	{
		string stringValue = GetString(key);
		// An empty string covers both a missing key and a failed decryption. In that case the
		// plain int stored under the unhashed key is returned, or the default if there is none.
		if (0 == stringValue.Length) {
			return PlayerPrefs.GetInt (key, defaultValue);
		}
		// A decrypted string that isn't a number makes Convert.ToInt32 throw.
		return Convert.ToInt32(stringValue);
	}

	public static void SetFloat( string key, float value) {
		SetString(key, Convert.ToString(value));
	}

	public static float GetFloat(
		string key, 
		float defaultValue = 0.0f
		)
	{
		string stringValue = GetString(key);
		if (0 == stringValue.Length) {
			return PlayerPrefs.GetFloat (key, defaultValue);
		}
		return Convert.ToSingle(stringValue);
	}

	public static void SetBool(string key, bool value) {
		SetString (key, value ? "true" : "false");
	}

	public static bool GetBool(string key, bool defaultValue = false) {
		string val = GetString (key);
		if (0 == val.Length) {
			// Unlike GetInt and GetFloat, a missing or unreadable bool skips the plain PlayerPrefs
			// fallback and returns the default.
			return defaultValue;
		}
		return val.Equals ("true");
	}

	public static string GetString (string key, string defaultValue)
	{
		// Only the hashed key is checked, so a value stored under the plain key gives the default
		// here.
		if (HasKey(key)) {
			return GetString(key);
		}
		return defaultValue;
	}

	public static bool HasKey (string key) {
		string md5key = GenerateMD5 (key);
		bool exists = PlayerPrefs.HasKey (md5key);

		return exists;
	}

	private static string GenerateMD5(string text)
	{
		MD5CryptoServiceProvider x = new MD5CryptoServiceProvider();
		byte[] bs = System.Text.Encoding.UTF8.GetBytes(text);
		bs = x.ComputeHash(bs);
		System.Text.StringBuilder s = new System.Text.StringBuilder();
		foreach (byte b in bs)
		{
			s.Append(b.ToString("X2"));
		}
		return s.ToString();
	}

	public static void Save () {
		PlayerPrefs.Save();
	}
}
