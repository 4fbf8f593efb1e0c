/*
 * Stores saved progress and one-off flags in PlayerPrefs under fixed string keys and derives some
 * values from them. The GetData and SetData overloads differ in whether a level index is needed,
 * and any key an overload does not handle throws. Total stars is the sum of levels 1 to 30, cached
 * in a static field that is reset whenever a level's stars rise. Most setters only ever raise the
 * stored value.
 */
using UnityEngine;

public class GameData
{
    /// <summary>
    /// -1 means the sum needs recomputing. SetData for LevelStars resets the cache to -1 after a
    /// new record.
    /// </summary>
    private static int TotalStarsSavedValue = -1;

    private static int CalculateTotalStars()
    {
        int result = 0;
        // Sums levels 1 to 30; a level with no saved entry adds 0.
        for (int i = 1; i <= 30; i++)
        {
            result += GetData(DataKey.LevelStars, i);
        }

        TotalStarsSavedValue = result;
        return result;
    }

    public static int GetData(DataKey key)
    {
        switch (key)
        {
            case DataKey.LevelFinished:
                return PlayerPrefs.GetInt("LevelFinished", 0);
            case DataKey.TotalStars:
                if (TotalStarsSavedValue != -1)
                {
                    return TotalStarsSavedValue;
                }

                return CalculateTotalStars();
            case DataKey.TowerOpened:
                // Counts down from 4 until the tower count's level requirement is met by the next
                // level to play. With LevelFinished 2, nextLevel is 3.
                int nextLevel = GetData(DataKey.LevelFinished) + 1;
                int towerOpened = 4;

                while (nextLevel < Constants.GetLevelNeededForTower(towerOpened))
                {
                    towerOpened--;
                }
                return towerOpened;
            case DataKey.UpgradeOpened:
                int nextLevelForUpgrade = GetData(DataKey.LevelFinished) + 1;
                // Works the same way for upgrades, starting from 3.
                int upgradeOpened = 3;

                while (nextLevelForUpgrade < Constants.GetLevelNeededForTowerUpgrade(upgradeOpened))
                {
                    upgradeOpened--;
                }
                return upgradeOpened;
            case DataKey.DeveloperRateUsShowed:
                return PlayerPrefs.GetInt("DeveloperRateUsShowed", 0);
            case DataKey.DeveloperCommunityJoinShowed:
                return PlayerPrefs.GetInt("DeveloperCommunityJoinShowed", 0);
            case DataKey.NoAd:
                return PlayerPrefs.GetInt("NoAd", 0);
            case DataKey.CrystalsCount:
                return PlayerPrefs.GetInt("CrystalsCount", 0);
            default:
                throw new System.Exception("Need additionalData. Try GetData(DataKey key, int additionalData) method");
        }
    }

    

    public static int GetData(DataKey key, int additionalData)
    {
        switch (key)
        {
            case DataKey.LevelStars:
                // The key is "LevelStars" followed by the level number, for example "LevelStars7".
                return PlayerPrefs.GetInt("LevelStars" + additionalData, 0);
            default:
                throw new System.Exception("Try GetData(DataKey key) method");
        }
    }

    public static void SetData(DataKey key, int value)
    {
        switch (key)
        {
            case DataKey.LevelFinished:
                // Only raises the value, so replaying an earlier level never lowers the
                // LevelFinished progress.
                if (GetData(key) < value)
                {
                    PlayerPrefs.SetInt("LevelFinished", value);
                }
                break;
            case DataKey.DeveloperRateUsShowed:
                if(GetData(key) < value)
                {
                    PlayerPrefs.SetInt("DeveloperRateUsShowed", value);
                }
                break;
            case DataKey.DeveloperCommunityJoinShowed:
                if (GetData(key) < value)
                {
                    PlayerPrefs.SetInt("DeveloperCommunityJoinShowed", value);
                }
                break;
            case DataKey.NoAd:
                if (GetData(key) < value)
                {
                    PlayerPrefs.SetInt("NoAd", value);
                }
                break;
            case DataKey.CrystalsCount:
                // Crystals are stored as given, so the count can go down as well as up.
                PlayerPrefs.SetInt("CrystalsCount", value);
                break;
            case DataKey.TotalStars:
            case DataKey.TowerOpened:
            case DataKey.UpgradeOpened:
                // These values are derived from other keys and cannot be written.
                throw new System.Exception("This property is read only");
            default:
                throw new System.Exception("Need additionalData. Try GetData(DataKey key, int additionalData) method");
        }
    }

    public static void SetData(DataKey key, int additionalData, int value)
    {
        switch (key)
        {
            case DataKey.LevelStars:
                // Only a better rating is saved, and clearing the cache makes the next TotalStars
                // read recompute the sum.
                if (GetData(key, additionalData) < value)
                {
                    PlayerPrefs.SetInt("LevelStars" + additionalData, value);
                    TotalStarsSavedValue = -1;
                }
                break;
            default:
                throw new System.Exception("Try GetData(DataKey key) method");

        }
    }
}
