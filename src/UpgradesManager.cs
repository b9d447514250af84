/*
 * Stores four upgrade levels, saves them as a small JSON object in SecurePlayerPrefs, and maps
 * each level to a power-up duration in seconds. The levels load once in Awake, and every property
 * setter writes all four back immediately.
 */
using UnityEngine;
using SimpleJSON;
using System.Text;

public class UpgradesManager : MonoBehaviour 
{
	private const string UPGRADES = "UPGRADES";
	
	private const string SHIELD = "SH";
	private const string WINGS = "W";
	private const string HASTE = "H";
	private const string SCORE = "SC";

	private int shieldLevel = 0;
	private int wingsLevel = 0;
	private int hasteLevel = 0;
	private int scoreLevel = 0;

	/// <summary>
	/// Each table has seven entries, so levels 0 to 6 index it; for example, shield level 2 lasts
	/// 10 seconds.
	/// </summary>
	private int[] shieldDurations = {6, 8, 10, 13, 16, 18, 22};
	private int[] wingsDurations = {5, 7, 9, 12, 15, 17, 21};
	private int[] hasteDurations = {6, 8, 11, 14, 17, 20, 24};
	private int[] scoreDurations = {6, 8, 11, 14, 17, 20, 24};

	#region properties

	public int ShieldLevel
	{
		get {return shieldLevel;}
		set 
		{
			// Setting any one level saves the whole object, not just this field.
			shieldLevel = value;
			Save();
		}
	}
	
	public int WingsLevel
	{
		get {return wingsLevel;}
		set 
		{
			wingsLevel = value;	
			Save();
		}
	}
	
	public int HasteLevel
	{
		get {return hasteLevel;}
		set 
		{
			hasteLevel = value;	
			Save();
		}
	}
	
	public int ScoreLevel
	{
		get {return scoreLevel;}
		set 
		{
			scoreLevel = value;	
			Save();
		}
	}

	#endregion

	#region public methods

	public int GetShieldDurationInSeconds()
	{
		return shieldDurations[shieldLevel];
	}
	
	public int GetWingsDurationInSeconds()
	{
		return wingsDurations[wingsLevel];
	}
	
	public int GetHasteDurationInSeconds()
	{
		return hasteDurations[hasteLevel];
	}
	
	public int GetScoreDurationInSeconds()
	{
		return scoreDurations[scoreLevel];
	}

	#endregion

	#region load/save/json...

	public void Awake()
	{
		Load();
	}
	
	private void Load()
	{
		string json = SecurePlayerPrefs.GetString(UPGRADES);
		
		// A non-empty stored string is parsed; otherwise the fields keep their zero initial
		// values.
		if(0 < json.Length)
		{
			FromJson(json);
		}
	}
	
	private void FromJson(string json)
	{
		JSONNode jsonNode = JSON.Parse(json);

		// ToJson writes the values as quoted strings, and AsInt reads them back as numbers.
		shieldLevel = jsonNode[SHIELD].AsInt;
		wingsLevel = jsonNode[WINGS].AsInt;
		hasteLevel = jsonNode[HASTE].AsInt;
		scoreLevel = jsonNode[SCORE].AsInt;
	}
	
	private void Save()
	{
		SecurePlayerPrefs.SetString(UPGRADES, ToJson());
	}
	
	private string ToJson()
	{
		StringBuilder sb = new StringBuilder();
		sb.Append("{");

		// For shield level 2, this appends "SH":"2", with the level written as a quoted string.
		sb.Append("\"" + SHIELD + "\":\"" + shieldLevel.ToString() + "\",");
		sb.Append("\"" + WINGS + "\":\"" + wingsLevel.ToString() + "\",");
		sb.Append("\"" + HASTE + "\":\"" + hasteLevel.ToString() + "\",");
		sb.Append("\"" + SCORE + "\":\"" + scoreLevel.ToString() + "\",");

		sb.Append("}");
		return sb.ToString();
	}

	#endregion
}
