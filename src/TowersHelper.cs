/*
 * Holds per-type, per-level tower stats and prices in static tables indexed by level - 1, plus
 * serialized prefab references chosen by tower type. The stat getters index the tables directly,
 * so a level outside the table's range throws IndexOutOfRangeException, and an unlisted type
 * returns 0. GetPrice returns 0 for levels past the table; GetSellPrice sums those prices, halves
 * the total and rounds down to a multiple of 10.
 */
using UnityEngine;

public class TowersHelper : MonoBehaviour
{
    [Header("Simple Tower")]
    [SerializeField] private GameObject simpleTower;

    [Header("Big Tower")]
    [SerializeField] private GameObject bigTower;

    [Header("Frost Tower")]
    [SerializeField] private GameObject frostTower;

    [Header("Electro Tower")]
    [SerializeField] private GameObject electroTower;

    [Header("Sniper Tower")]
    [SerializeField] private GameObject sniperTower;

    [Header("Energy Tower")]
    [SerializeField] private GameObject energyTower;

    [Header("Artillery Tower")]
    [SerializeField] private GameObject artilleryTower;

    /// <summary>
    /// Each table has one entry per level, from level 1 upward.
    /// </summary>
    static float[] SIMPLE_DAMAGES  = new float[] { 6f, 18f, 36f };
    static float[] SIMPLE_RANGES = new float[] { 1.6f, 1.8f, 2f };
    static float[] SIMPLE_FIRE_DELAYS = new float[] { 0.8f, 0.8f, 0.8f };
    static int[] SIMPLE_PRICES = new int[] { 50, 110, 180 };

    static float[] BIG_DAMAGES = new float[] { 4f, 12f, 27f };
    static float[] BIG_RANGES = new float[] { 2f, 2f, 2f };
    static float[] BIG_FIRE_DELAYS = new float[] { 1.5f, 1.5f, 1.5f };
    static int[] BIG_PRICES = new int[] { 100, 200, 340 };

    /// <summary>
    /// Frost deals no damage; its effect comes entirely from FROST_SLOW_RATIO.
    /// </summary>
    static float[] FROST_DAMAGES = new float[] { 0f, 0f, 0f, 0f };
    static float[] FROST_RANGES = new float[] { 2f, 2.5f, 3f };
    static float[] FROST_FIRE_DELAYS = new float[] { 0.05f, 0.05f, 0.05f };
    static int[] FROST_PRICES = new int[] { 120, 220, 320 };
    static float[] FROST_SLOW_RATIO = new float[] { 0.45f, 0.45f, 0.45f };

    static float[] ELECTRO_DAMAGES = new float[] { 9f, 22f, 42f };
    static float[] ELECTRO_RANGES = new float[] { 2f, 2f, 2f };
    static float[] ELECTRO_FIRE_DELAYS = new float[] { 1.2f, 1.2f, 1.2f };
    static int[] ELECTRO_PRICES = new int[] { 190, 285, 420 };
    /// <summary>
    /// Used as Lightning.Jumps for Electro shots.
    /// </summary>
    static int[] ELECTRO_LIGHTS_COUNT = new int[] { 4, 4, 4 };
    //большой урон и/или зона сильно дорого стoит
    static float[] SNIPER_DAMAGES = new float[] { 48, 101, 163 };
    static float[] SNIPER_RANGES = new float[] { 3f, 3.25f, 3.5f };
    static float[] SNIPER_FIRE_DELAYS = new float[] { 1.4f, 1.4f, 1.4f };
    static int[] SNIPER_PRICES = new int[] { 300, 360, 450 };

    static float[] ENERGY_DAMAGES = new float[] { 14f, 28f, 47f };
    static float[] ENERGY_RANGES = new float[] { 2f, 2f, 2f };
    static float[] ENERGY_FIRE_DELAYS = new float[] { 0.1f, 0.1f, 0.1f };
    static int[] ENERGY_PRICES = new int[] { 400, 470, 590 };

    static float[] ARTILLERY_DAMAGES = new float[] { 60, 120, 200 };
    static float[] ARTILLERY_RANGES = new float[] { 8f, 8f, 8f };
    static float[] ARTILLERY_FIRE_DELAYS = new float[] { 3, 3, 3 };
    static int[] ARTILLERY_PRICES = new int[] { 600, 700, 800 };

    /// <summary>
    /// An unlisted type returns 0. A level outside the table's length throws.
    /// </summary>
    static public float GetDamage(TowerTypes type, int level)
    {
        switch (type)
        {
            case TowerTypes.Simple:
                return SIMPLE_DAMAGES[level - 1];
            case TowerTypes.Frost:
                return FROST_DAMAGES[level - 1];
            case TowerTypes.Electro:
                return ELECTRO_DAMAGES[level - 1];
            case TowerTypes.Sniper:
                return SNIPER_DAMAGES[level - 1];
            case TowerTypes.Big:
                return BIG_DAMAGES[level - 1];
            case TowerTypes.Energy:
                return ENERGY_DAMAGES[level - 1];
            case TowerTypes.Artillery:
                return ARTILLERY_DAMAGES[level - 1];
        }

        return 0;
    }

    static public float GetRange(TowerTypes type, int level)
    {
        switch (type)
        {
            case TowerTypes.Simple:
                return SIMPLE_RANGES[level - 1];
            case TowerTypes.Frost:
                return FROST_RANGES[level - 1];
            case TowerTypes.Electro:
                return ELECTRO_RANGES[level - 1];
            case TowerTypes.Sniper:
                return SNIPER_RANGES[level - 1];
            case TowerTypes.Big:
                return BIG_RANGES[level - 1];
            case TowerTypes.Energy:
                return ENERGY_RANGES[level - 1];
            case TowerTypes.Artillery:
                return ARTILLERY_RANGES[level - 1];
        }

        return 0;
    }

    static public float GetFireDelay(TowerTypes type, int level)
    {
        switch (type)
        {
            case TowerTypes.Simple:
                return SIMPLE_FIRE_DELAYS[level - 1];
            case TowerTypes.Frost:
                return FROST_FIRE_DELAYS[level - 1];
            case TowerTypes.Electro:
                return ELECTRO_FIRE_DELAYS[level - 1];
            case TowerTypes.Sniper:
                return SNIPER_FIRE_DELAYS[level - 1];
            case TowerTypes.Big:
                return BIG_FIRE_DELAYS[level - 1];
            case TowerTypes.Energy:
                return ENERGY_FIRE_DELAYS[level - 1];
            case TowerTypes.Artillery:
                return ARTILLERY_FIRE_DELAYS[level - 1];
        }

        return 0;
    }

    /// <summary>
    /// Only Frost has a slow ratio, so every other tower passes 0 to its bullets and enemies.
    /// </summary>
    static public float GetSlowRatio(TowerTypes type, int level)
    {
        switch (type)
        {
            case TowerTypes.Frost:
                return FROST_SLOW_RATIO[level - 1];
        }

        return 0;
    }

    static public int GetLightsCount(TowerTypes type, int level)
    {
        switch (type)
        {
            case TowerTypes.Electro:
                return ELECTRO_LIGHTS_COUNT[level - 1];
        }

        return 0;
    }

    static public int GetPrice(TowerTypes type, int level)
    {
        // Past the end of a table the price is 0, not an exception; for example, Simple at level 4
        // gives 0.
        var index = level - 1;

        switch (type)
        {
            case TowerTypes.Simple:
                return index < SIMPLE_PRICES.Length ? SIMPLE_PRICES[index] : 0;
            case TowerTypes.Frost:
                return index < FROST_PRICES.Length ? FROST_PRICES[index] : 0;
            case TowerTypes.Electro:
                return index < ELECTRO_PRICES.Length ? ELECTRO_PRICES[index] : 0;
            case TowerTypes.Sniper:
                return index < SNIPER_PRICES.Length ? SNIPER_PRICES[index] : 0;
            case TowerTypes.Big:
                return index < BIG_PRICES.Length ? BIG_PRICES[index] : 0;
            case TowerTypes.Energy:
                return index < ENERGY_PRICES.Length ? ENERGY_PRICES[index] : 0;
            case TowerTypes.Artillery:
                return index < ARTILLERY_PRICES.Length ? ARTILLERY_PRICES[index] : 0;
        }

        return 0;
    }

    /// <summary>
    /// For Electro level 1, 190 halves to 95 and rounds down to 90. For Electro level 2, 190 + 285
    /// = 475 halves to 237 with integer division, which rounds down to 230.
    /// </summary>
    static public int GetSellPrice(TowerTypes type, int level)
    {
        int totalPaid = 0;
        for (int i = 1; i <= level; i++)
        {
            totalPaid += GetPrice(type, i);
        }

        var halfPaid = totalPaid / 2;
        return halfPaid - (halfPaid % 10);
    }

    /// <summary>
    /// Electro is 2×1, Big is 1×2 and Artillery is 2×2; every other type is 1×1.
    /// </summary>
    static public Vector2Int GetSize(TowerTypes type)
    {
        switch (type)
        {
            case TowerTypes.Electro:
                return new Vector2Int(2, 1);
            case TowerTypes.Big:
                return new Vector2Int(1, 2);
            case TowerTypes.Artillery:
                return new Vector2Int(2, 2);
        }

        return new Vector2Int(1, 1);
    }

    /// <summary>
    /// Returns null for an unlisted type, or when that type's prefab field is unassigned.
    /// </summary>
    public GameObject GetTowerPrefab(TowerTypes type)
    {
        GameObject towerPrefab = null;
        switch (type)
        {
            case TowerTypes.Simple:
                towerPrefab = simpleTower;
                break;
            case TowerTypes.Frost:
                towerPrefab = frostTower;
                break;
            case TowerTypes.Electro:
                towerPrefab = electroTower;
                break;
            case TowerTypes.Sniper:
                towerPrefab = sniperTower;
                break;
            case TowerTypes.Big:
                towerPrefab = bigTower;
                break;
            case TowerTypes.Energy:
                towerPrefab = energyTower;
                break;
            case TowerTypes.Artillery:
                towerPrefab = artilleryTower;
                break;
            default:
                return null;
        }

        return towerPrefab;
    }
}
