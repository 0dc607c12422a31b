using System.IO;
using UnityEngine;

/// <summary>
/// Keeps the player's progress in a JSON file under the persistent data folder. PD is read in
/// Awake, so every Start can use it.
/// </summary>
public class DataManager : MonoBehaviour
{
    public static DataManager DM;
    public PlayerData PD;

    private const string fileName = "PlayerData.json";

    private void Awake()
    {
        DM = this;
        string path = Path.Combine(Application.persistentDataPath, fileName);
        // Without a save file the player starts from a new PlayerData.
        if (File.Exists(path))
        {
            PD = JsonUtility.FromJson<PlayerData>(File.ReadAllText(path));
        }
        else
        {
            PD = new PlayerData();
        }
    }

    public void SavaPlayerData()
    {
        File.WriteAllText(Path.Combine(Application.persistentDataPath, fileName), JsonUtility.ToJson(PD));
    }
}
