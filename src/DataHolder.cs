/*
 * Holds the local PlayerData as a singleton. On Awake it creates the data and seeds the level from
 * GameStats when that exists. It then overwrites the data with JSON stored under "LPD" in
 * RemotePlayerPrefs, fills in a missing nickname and id, saves it back, and publishes the id as
 * the Photon player name. Nicknames come from a random line of the "names" text resource.
 */
using System.Linq;
using UnityEngine;
using System.Text;
using System;
    
public class DataHolder: MonoBehaviour
{
    public static DataHolder dh { get; private set; }

    private static string LOCAL_PLAYER_DATA = "LPD";
    private static string NAMES_FILE = "names";
    
    private string[] names;

    public PlayerData playerData { get; private set; }
    
    public void Awake()
    {
        dh = this;
        InitLocalPlayerData();
    }

    private void InitLocalPlayerData()
    {
        playerData = new PlayerData();
        if (null != GameStats.gs)
        {
            playerData.level = GameStats.gs.GetPlayerLevel();    
        }
        ReadAndSetLocalPlayerData();
        CreateRandomNicknameIfNotSet();
		CreateRandomUserIdIfNotSet();
		Save();
		PhotonNetwork.playerName = playerData.FBId;
    }

    private void ReadAndSetLocalPlayerData()
    {
        var str = RemotePlayerPrefs.GetString(LOCAL_PLAYER_DATA, string.Empty).Trim();
        if (null != str && 0 < str.Length)
        {
            JsonUtility.FromJsonOverwrite(str, playerData);
        }
    }

    private void CreateRandomNicknameIfNotSet()
    {
        if (null == playerData.nickname || 0 == playerData.nickname.Length)
        {
            CreateRandomNickname();
        }
    }

    public void CreateRandomNickname()
    {
        playerData.nickname = GenerateRandomPlayerName();
    }

	private void CreateRandomUserIdIfNotSet()
    {
		// A new GUID replaces the id when none is stored, and also whenever Agent.a is set.
		if (string.IsNullOrEmpty(playerData.FBId) || null != Agent.a)
        {
			playerData.FBId = Guid.NewGuid().ToString();
        }
    }

    public void Save()
    {
        var str = JsonUtility.ToJson(playerData);
        RemotePlayerPrefs.SetString(LOCAL_PLAYER_DATA, str);
		RemotePlayerPrefs.Save ();
    }
    
    private string GenerateRandomPlayerName()
    {
        if (null == names)
        {
            LoadNames();
        }
        
        // For example, the line "Bob" gives "Bob_" followed by two digits, such as "Bob_47"; the
        // length cap of 12 can stop the digits early, so a name of eleven or more characters gets
        // none.
        var sb = new StringBuilder(names[UnityEngine.Random.Range(0, names.Length)].Trim());
        sb.Append('_');
        
        for (var i = 0; i < 2 && sb.Length < 12; i++)
        {
            sb.Append(UnityEngine.Random.Range(0, 10).ToString());
        }

        return sb.ToString();
    }

    private void LoadNames()
    {
        var text = (Resources.Load(NAMES_FILE, typeof(TextAsset)) as TextAsset).text.Trim();
        var lines = text.Split('\n');
        // names is only assigned when the trimmed text has at least two lines.
        if (1 < lines.Length)
        {
            names = lines;            
        }
    }
}
