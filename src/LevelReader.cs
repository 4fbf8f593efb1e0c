using UnityEngine;

/// <summary>
/// A tool reading and parsing level data from file.
/// </summary>
class LevelReader
{
    /// <summary>
    /// Get level data from level file.
    /// </summary>
    /// <param name="level">
    /// Level number.
    /// </param>
    public static LevelData GetLevelData(int level)
    {
        // The level data must be a TextAsset under Resources at "Levels/<number>", for example
        // "Levels/4". If it is missing, levelData is null and the next line throws.
        TextAsset levelData = Resources.Load("Levels/" + level.ToString()) as TextAsset;
        string levelDataInJson = levelData.text;
        LevelData data = JsonUtility.FromJson<LevelData>(levelDataInJson);
        return data;
    }
}
