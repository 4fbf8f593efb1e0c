using UnityEngine;

public static class Constants
{
    /// <summary>
    /// Added to the pointer's world point while dragging, so the tower or ability cursor sits one
    /// cell above the finger. The editor sets it to zero.
    /// </summary>
    public static Vector3 FingerOffset = new Vector3(0, 1f, 0);

    /// <summary>
    /// Multiplies the base enemy speed of 1.3 units per second.
    /// </summary>
    public static float GetEnemySpeedMultipler(EnemyType type)
    {
        switch (type)
        {
            case EnemyType.Fast:
                return 1.6f;
            case EnemyType.Slow:
                return 0.6f;
            case EnemyType.Strong:
                return 0.8f;
            case EnemyType.Boss:
                return 0.5f;
        }

        return 1f;
    }

    /// <summary>
    /// Lives taken when the enemy gets through: 1, Slow 2, and 5 for the boss wave's Boss and
    /// Strong, as WavesBuilder sets per wave.
    /// </summary>
    public static int GetEnemyDamage(EnemyType type)
    {
        switch (type)
        {
            case EnemyType.Slow:
                return 2;
            case EnemyType.Strong:
            case EnemyType.Boss:
                return 5;
        }

        return 1;
    }

    /// <summary>
    /// Multiplies the wave's base health. A Slow wave has half the enemies, so each has double
    /// health; the Boss has a quarter of the health of the wave's default enemy count (2.5 times
    /// for 10).
    /// </summary>
    public static float GetEnemyHealthMultipler(EnemyType type, int defaultEnemiesCount)
    {
        switch (type)
        {
            case EnemyType.Fast:
                return 0.8f;
            case EnemyType.Slow:
                return 2f;
            case EnemyType.Strong:
                return 1.2f;
            case EnemyType.Boss:
                return defaultEnemiesCount / 4f;
        }

        return 1f;
    }

    /// <summary>
    /// Spawn rate: the 0.6 s between spawns is divided by this.
    /// </summary>
    public static float GetWaveTypeSpeedMultipler(WaveType type)
    {
        switch (type)
        {
            case WaveType.Fast:
                return 1.5f;
            case WaveType.Slow:
            case WaveType.Boss:
                return 0.5f;
            case WaveType.NormalAndFast:
                return 1.2f;
        }

        return 1f;
    }

    /// <summary>
    /// The next wave comes 30 s divided by this after the wave starts.
    /// </summary>
    public static float GetWaveSpeedMultipler(WaveType type)
    {
        switch (type)
        {
            case WaveType.Fast:
                return 1.2f;
            case WaveType.Slow:
            case WaveType.Boss:
                return 0.8f;
        }

        return 1f;
    }

    /// <summary>
    /// The level to be played at which tower index 0 to 4 opens; it matches the tower counts
    /// GameController opens per level (2, then 3 from level 3, 4 from 4, 5 from 7).
    /// </summary>
    public static int GetLevelNeededForTower(int index)
    {
        int[] levels = { 1, 1, 3, 4, 7 };
        return levels[index];
    }

    /// <summary>
    /// The level to be played at which tower level 0 to 3 can be bought, as in GameController: 1
    /// from the start, 2 from level 2, 3 from level 10.
    /// </summary>
    public static int GetLevelNeededForTowerUpgrade(int index)
    {
        int[] levels = { 1, 1, 2, 10 };
        return levels[index];
    }

    public static int GetStartGold(int level)
    {
        if (level <= 1)
        {
            return 150;
        }
        else if (level <= 5)
        {
            return 200;
        }
        else if (level <= 9)
        {
            return 250;
        }

        return 300;
    }

    /// <summary>
    /// The gold a level starts with, the same figure as GetStartGold; WavesBuilder sizes enemy
    /// health from it.
    /// </summary>
    public static int GetTotalStartGold(int level)
    {
        return GetStartGold(level);
    }

    /// <summary>
    /// Total stars needed to play a level: level 1 needs none, then 1.5 per earlier level, rounded
    /// down (level 2 needs 1, level 9 needs 12).
    /// </summary>
    public static int GetStarsNeededForLevel(int level)
    {
        return (level - 1) * 3 / 2;
    }

    public static string GetCurrentPlatformAppLink()
    {
#if UNITY_IOS
        return "https://store.example/ios/app";
#else
        return "https://store.example/android/app";
#endif
    }

    public static string GetCurrentPlatformMiniTDLink()
    {
#if UNITY_IOS
        return "https://store.example/ios/other-game";
#else
        return "https://store.example/android/other-game";
#endif
    }
}
