/*
 * Builds each wave of a level: enemy count, gold per kill, damage, wave type and health. Health
 * comes from a gold model. For each wave it takes the gold the player would hold, meaning start
 * gold plus all kill gold from earlier waves, and divides it by a gold-per-health ratio that is
 * multiplied by the difficulty coefficient every wave. The coefficient is adjusted around a
 * 20-wave reference, so levels with more waves get a coefficient closer to 1 and their health
 * rises more gently per wave.
 */
using UnityEngine;

public class WavesBuilder : IWavesBuilder
{
    const int c_startGoldForKill = 8;
    const float c_goldForKillIncreasePerWave = 0.8f;
    const float c_difficultyCoefficient = 0.983f;
    const int c_defaultMaxWaveForDifficultyCoefficient = 20;

    int _level;
    float _currentDifficultyCoefficient;
    float _currentGoldPerEnemyHealthAt1Wave;

    public WavesBuilder(int level)
    {
        _level = level;

        int wavesCount = GetWavesCount();
        _currentDifficultyCoefficient = c_difficultyCoefficient;

        if (wavesCount > c_defaultMaxWaveForDifficultyCoefficient)
        {
            _currentDifficultyCoefficient *= Mathf.Pow(1.0020345f, wavesCount - c_defaultMaxWaveForDifficultyCoefficient);
        }
        else if (wavesCount < c_defaultMaxWaveForDifficultyCoefficient)
        {
            _currentDifficultyCoefficient /= Mathf.Pow(1.0020345f, c_defaultMaxWaveForDifficultyCoefficient - wavesCount);
        }

        // One entry per level, so _level must be between 1 and 30.
        float[] goldPerEnemyHealthAt1WavePerLevel = new float[30] { 18.11f, 15f, 11.7f, 11.9f, 16.57f, 12.81f, 12.07f, 11.55f, 11.3f, 9.39f, 9.32f, 9.24f, 9.17f, 9.1f, 9.02f, 8.95f, 8.88f, 8.81f, 8.74f, 8.67f, 8.6f, 8.53f, 8.46f, 8.39f, 8.33f, 8.26f, 8.2f, 8.13f, 8.06f, 8f };

        _currentGoldPerEnemyHealthAt1Wave = goldPerEnemyHealthAt1WavePerLevel[_level - 1];
    }

    int GetEnemiesCount()
    {
        return 10;
    }

    public int GetWavesCount()
    {
        // Level 1 has 10 waves, level 5 has 18, levels 6 to 10 have 20 and higher levels have 25.
        if (_level <= 5)
            return 10 + (_level - 1) * 2;
        else if (_level <= 10)
            return 20;
        else
            return 25;
    }

    public Wave CreateWave(int waveNumber)
    {
        var enemiesCount = GetEnemiesCount();
        var defaultEnemiesCount = enemiesCount;
        var priceForKill = c_startGoldForKill;
        var priceForKillIncreasePerWaveCustomValue = c_goldForKillIncreasePerWave;

        if (_level == 1)
        {
            // Level 1 pays 5 gold per kill, rising by 0.8 / 3 per wave; level 2 pays 6, rising by
            // 0.4.
            priceForKill = priceForKill - 3;
            priceForKillIncreasePerWaveCustomValue = priceForKillIncreasePerWaveCustomValue / 3;
        }
        else if (_level == 2)
        {
            priceForKill = priceForKill - 2;
            priceForKillIncreasePerWaveCustomValue = priceForKillIncreasePerWaveCustomValue / 2;
        }

        // The increase is truncated; for example, level 3, wave 6 gives 8 + (int)(5 × 0.8) = 12.
        var enemyPrice = priceForKill + (int)((waveNumber - 1) * priceForKillIncreasePerWaveCustomValue);
        var enemyDamage = 1;

        var waveType = GetWaveType(waveNumber);

        if (waveType == WaveType.Boss)
        {
            // A boss wave has (int)(10 × 0.8) + 1 = 9 enemies dealing 5 damage. A slow wave has 5
            // enemies at double price dealing 2 damage.
            enemiesCount = (int)(enemiesCount * 0.8f) + 1;
            enemyDamage = 5;
        }
        else if (waveType == WaveType.Slow)
        {
            enemiesCount = enemiesCount / 2;
            enemyPrice = enemyPrice * 2;
            enemyDamage = 2;
        }

        // Health uses the base enemy count and base kill price, not the adjusted ones for boss or
        // slow waves. The whole 25-entry table is rebuilt on every call and read at waveNumber -
        // 1, so waveNumber must be between 1 and 25.
        var enemyHealth = GenerateHealthArray(Constants.GetTotalStartGold(_level), _currentGoldPerEnemyHealthAt1Wave, defaultEnemiesCount, priceForKill, priceForKillIncreasePerWaveCustomValue, _currentDifficultyCoefficient)[waveNumber - 1];

        return new Wave { enemiesCount = enemiesCount, enemyHealth = enemyHealth, type = waveType, enemyPrice = enemyPrice, number = waveNumber, enemyDamage = enemyDamage, defaultEnemiesCount = defaultEnemiesCount };
    }

    int[] GenerateHealthArray(int startGold, float goldPerEnemyHealthAt1Wave, int enemiesPerWave, int startGoldForKill, float goldForKillIncreasePerWave, float difficultyCoefficient)
    {
        const int maxWaves = 25;
        int[] healthPerWave = new int[maxWaves];
        int[] goldPerWave = new int[maxWaves];
        int[] goldWithoutKillsPerWave = new int[maxWaves];
        float[] goldPerEnemyHealthPerWave = new float[maxWaves];

        for (int i = 0; i < maxWaves; i++)
        {
            // The price is truncated before multiplying by the count; for example, (int)(8 + 0.8 ×
            // 5) × 10 = 120.
            goldPerWave[i] = ((int)(startGoldForKill + goldForKillIncreasePerWave * i)) * enemiesPerWave;
        }

        for (int i = 0; i < maxWaves; i++)
        {
            if (i == 0)
            {
                goldWithoutKillsPerWave[i] = startGold;
            }
            else
            {
                // Running total: gold held at the start of wave i is the previous total plus the
                // kill gold from wave i - 1.
                goldWithoutKillsPerWave[i] = goldWithoutKillsPerWave[i - 1] + goldPerWave[i - 1];
            }
        }

        for (int i = 0; i < maxWaves; i++)
        {
            if (i == 0)
            {
                goldPerEnemyHealthPerWave[i] = goldPerEnemyHealthAt1Wave;
            }
            else
            {
                goldPerEnemyHealthPerWave[i] = goldPerEnemyHealthPerWave[i - 1] * difficultyCoefficient;
            }
        }

        for (int i = 0; i < maxWaves; i++)
        {
            float multiplier = 1;

            if (i == 0)
            {
                // Cuts health in the first three waves to 70%, 80% and 90% of the model's value.
                multiplier = 0.7f;
            }
            else if (i == 1)
            {
                multiplier = 0.8f;
            }
            else if (i == 2)
            {
                multiplier = 0.9f;
            }

            // For example, 0.7 × 500 gold / 18.11 = 19.33, which rounds to 19 health.
            healthPerWave[i] = (int)Mathf.Round((multiplier * goldWithoutKillsPerWave[i]) / goldPerEnemyHealthPerWave[i]);
        }

        return healthPerWave;
    }

    WaveType GetWaveType(int waveNumber)
    {
        // The last wave overrides the fixed table: Slow when the level has fewer than 20 waves,
        // Boss otherwise. So wave 20 of 20 is Boss rather than SlowResist.
        if (waveNumber == GetWavesCount())
        {
            if (waveNumber < c_defaultMaxWaveForDifficultyCoefficient)
            {
                return WaveType.Slow;
            }
            else
            {
                return WaveType.Boss;
            }
        }

        WaveType waveType = WaveType.Normal;

        switch (waveNumber)
        {
            case 3:
            case 6:
            case 13:
                waveType = WaveType.Fast;
                break;

            case 8:
            case 12:
            case 20:
            case 28:
                waveType = WaveType.SlowResist;
                break;

            case 10:
            case 17:
            case 25:
            case 30:
                waveType = WaveType.Slow;
                break;

            case 15:
            case 22:
            case 27:
                waveType = WaveType.NormalAndFast;
                break;

            default:
                waveType = WaveType.Normal;
                break;
        }

        return waveType;
    }

}
