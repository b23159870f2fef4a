using System.IO;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Keeps GameProgress in a JSON file under Application.persistentDataPath. The serializer writes
/// the public properties, which JsonUtility would lose.
/// </summary>
public static class SaveLoad
{
    static string FilePath
    {
        get { return Path.Combine(Application.persistentDataPath, "gameProgress.json"); }
    }

    public static void SaveGameProgress(GameProgress progress)
    {
        File.WriteAllText(FilePath, JsonSerializer.Serialize(progress));
    }

    public static GameProgress LoadGameProgress()
    {
        if (!File.Exists(FilePath))
        {
            return new GameProgress();
        }
        return JsonSerializer.Deserialize<GameProgress>(File.ReadAllText(FilePath));
    }
}
