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
        // "Levels/4". If it is missing, levelAsset is null and the next line throws.
        TextAsset levelAsset = Resources.Load("Levels/" + level.ToString()) as TextAsset;
        return JsonUtility.FromJson<LevelData>(levelAsset.text);
    }
}
