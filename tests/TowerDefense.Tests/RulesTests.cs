/*
 * Checks game rules without loading a scene: GameData's save rules and cached star total, the wave
 * table per level and its last-wave override, and kill and tower prices. It also covers
 * PathFinder's lookup past its points, LevelAutoComplete's choice of road and plot pieces, and the
 * JSON round trip of LevelData. Each test builds its input directly and compares it against
 * expected values.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class RulesTests
{
    [Fact]
    public void GameDataKeepsBestValuesAndCachesTotalStars()
    {
        Harness.Fresh();
        GameData.SetData(DataKey.LevelFinished, 3);
        GameData.SetData(DataKey.LevelFinished, 2);
        // LevelFinished keeps the highest value written, 3 over a later 2, while CrystalsCount
        // takes the latest, 4.
        Assert.Equal(3, GameData.GetData(DataKey.LevelFinished));
        GameData.SetData(DataKey.CrystalsCount, 10);
        GameData.SetData(DataKey.CrystalsCount, 4);
        Assert.Equal(4, GameData.GetData(DataKey.CrystalsCount));

        GameData.SetData(DataKey.LevelStars, 1, 2);
        GameData.SetData(DataKey.LevelStars, 1, 1);
        Assert.Equal(2, GameData.GetData(DataKey.LevelStars, 1));
        Assert.Equal(2, GameData.GetData(DataKey.TotalStars));
        // Writing PlayerPrefs directly goes around GameData, so the cached TotalStars stays 2
        // until the next LevelStars write.
        PlayerPrefs.SetInt("LevelStars3", 3);
        Assert.Equal(2, GameData.GetData(DataKey.TotalStars));
        GameData.SetData(DataKey.LevelStars, 2, 1);
        // That write recomputes the total over all levels: 2 + 1 + 3 = 6.
        Assert.Equal(6, GameData.GetData(DataKey.TotalStars));

        foreach (DataKey key in new[] { DataKey.TotalStars, DataKey.TowerOpened, DataKey.UpgradeOpened })
        {
            // These keys refuse SetData, and Assert.Throws needs that exact Exception type, not a
            // subclass.
            Assert.Throws<Exception>(() => GameData.SetData(key, 1));
        }
    }

    [Fact]
    public void WavesGrowPerLevelAndTheLastWaveIsOverridden()
    {
        Assert.Equal(new[] { 10, 18, 20, 20, 25 }, new[] { 1, 5, 6, 10, 11 }.Select(l => new WavesBuilder(l).GetWavesCount()));

        // The table's SlowResist at wave 12 and 20 and Slow at 25 give way to Slow below 20 waves, Boss from 20.
        Assert.Equal(WaveType.Slow, new WavesBuilder(2).CreateWave(12).type);
        // Wave 20 is not level 11's last, so it keeps SlowResist.
        Assert.Equal(WaveType.SlowResist, new WavesBuilder(11).CreateWave(20).type);
        Wave boss = new WavesBuilder(6).CreateWave(20);
        // The overriding Boss wave on level 6 brings 9 enemies with an enemyDamage of 5.
        Assert.Equal((WaveType.Boss, 9, 5), (boss.type, boss.enemiesCount, boss.enemyDamage));
        Assert.Equal(WaveType.Boss, new WavesBuilder(11).CreateWave(25).type);

        // Kill price: 5 + wave * 0.8 / 3 on level 1, 6 + wave * 0.4 on level 2, 8 + wave * 0.8 after, truncated.
        Assert.Equal(new[] { 5, 7, 6, 9, 8, 14 }, new[] { (1, 1), (1, 9), (2, 1), (2, 9), (3, 1), (3, 9) }
            .Select(t => new WavesBuilder(t.Item1).CreateWave(t.Item2).enemyPrice));
        // The kill prices above truncate, as in level 1 wave 9: 5 + 2.4 = 7.4 gives 7, and level 2
        // wave 9: 6 + 3.6 = 9.6 gives 9. Here a Slow wave is checked for count, price and damage
        // together.
        Wave slow = new WavesBuilder(3).CreateWave(10);
        Assert.Equal((WaveType.Slow, 5, 30, 2), (slow.type, slow.enemiesCount, slow.enemyPrice, slow.enemyDamage));
    }

    [Fact]
    public void TowerPricesPastTheLastLevelAreZeroAndSellPricesRoundDown()
    {
        // Level 4 is past Simple's last level, so its price is 0, while its sell price matches
        // level 3's 170.
        Assert.Equal(0, TowersHelper.GetPrice(TowerTypes.Simple, 4));
        Assert.Equal(new[] { 80, 90, 320, 170, 170 }, new[] { (TowerTypes.Simple, 2), (TowerTypes.Electro, 1), (TowerTypes.Big, 3), (TowerTypes.Simple, 3), (TowerTypes.Simple, 4) }
            .Select(t => TowersHelper.GetSellPrice(t.Item1, t.Item2)));
    }

    [Fact]
    public void PathFinderClampsPastTheLastPoint()
    {
        var finder = new PathFinder();
        finder.AddMovePoint(new Vector3(1, 0, 0), 1);
        finder.AddMovePoint(new Vector3(3, 0, 0), 3);
        // Index 2 was never added, so it reads as Vector3.zero; an index beyond the last, like 7,
        // returns the last point.
        Assert.Equal(Vector3.zero, finder.GetMovePoint(2));
        Assert.Equal(new Vector3(3, 0, 0), finder.GetMovePoint(7));
        Assert.Equal(new Vector3(3, 0, 0), finder.GetLastMovePoint());
    }

    [Fact]
    public void AutoCompleteShapesRoadsBridgesAndPlots()
    {
        int[][] rows =
        {
            new[] { 3, 3, 3, 3, 3, 3, 3, 3, 3, 0, 0, 0, 3, 3, 3 },
            new[] { 3, 1, 1, 1, 1, 1, 3, 3, 3, 0, 0, 0, 3, 1, 3 },
            new[] { 3, 1, 3, 3, 3, 1, 3, 3, 3, 0, 0, 0, 3, 1, 3 },
            new[] { 3, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 3 },
            new[] { 3, 3, 3, 3, 3, 3, 3, 3, 3, 0, 0, 0, 3, 3, 3 },
            new[] { 3, 2, 2, 2, 3, 3, 3, 3, 3, 0, 0, 0, 3, 2, 3 },
            new[] { 3, 2, 2, 2, 3, 3, 3, 3, 3, 0, 0, 0, 3, 3, 3 },
            new[] { 3, 2, 2, 2, 3, 2, 2, 2, 3, 0, 0, 0, 3, 3, 3 },
            new[] { 3, 3, 3, 3, 3, 3, 3, 3, 3, 0, 0, 0, 3, 3, 3 },
        };
        // A ring of water around it, as on the levels.
        var ring = new[] { new int[17] };
        // Each row gets a 0 cell at both ends, and a 17-cell row is added above and below. The
        // grid is therefore 11 by 17, and At adds 1 to the row and the column to read unpadded
        // coordinates.
        var field = LevelAutoComplete.AutoComplete(ring.Concat(rows.Select(r => new[] { 0 }.Concat(r).Append(0).ToArray())).Concat(ring)
            .Select(r => new LevelData.CellsRow { cells = r.ToArray() }).ToArray());
        BlockType[] At(params (int row, int col)[] cells) => cells.Select(c => (BlockType)field[c.row + 1].cells[c.col + 1]).ToArray();

        // For roads row j - 1 is "top": a corner joining j + 1 and i + 1 is BottomRight; a T is horizontal;
        // one road neighbour keeps Road.
        Assert.Equal(new[] { BlockType.RoadCornerBottomRight, BlockType.RoadHorizontal, BlockType.RoadCornerBottomLeft, BlockType.RoadVertical,
            BlockType.RoadCornerTopRight, BlockType.RoadHorizontal, BlockType.RoadCornerTopLeft, BlockType.RoadVertical, BlockType.Road },
            At((1, 1), (1, 2), (1, 5), (2, 1), (3, 1), (3, 5), (3, 13), (2, 13), (1, 13)));
        // Water above and below makes a bridge with its support under it (mid-river: the shore runs clear
        // bridge cells beside the shore).
        Assert.Equal(new[] { BlockType.RoadBridge, BlockType.RoadUnderline }, At((3, 10), (4, 10)));

        // For plots too "top" is row j - 1: with top and left open the piece is BottomRight; one open side,
        // or two opposite ones, keep PlaceToBuild.
        Assert.Equal(new[] { BlockType.PlaceToBuildCornerBottomRight, BlockType.PlaceToBuild, BlockType.PlaceToBuildCornerBottomLeft, BlockType.PlaceToBuild,
            BlockType.PlaceToBuildCornerTopRight, BlockType.PlaceToBuildCornerTopLeft, BlockType.PlaceToBuildAllCorner,
            BlockType.PlaceToBuildDoubleCornerRight, BlockType.PlaceToBuild, BlockType.PlaceToBuildDoubleCornerLeft },
            At((5, 1), (5, 2), (5, 3), (6, 2), (7, 1), (7, 3), (5, 13), (7, 5), (7, 6), (7, 7)));
    }

    [Fact]
    public void LevelDataSurvivesAJsonRoundTrip()
    {
        var data = new LevelData(3, 5);
        data.field[1].cells[2] = 20;
        data.path1.Add(new Vector2Int(1, 2));
        data.objects.Add(new LevelData.LevelObject { position = new Vector2(-1.5f, 2), type = 105 });
        data.towers.Add(new LevelData.TowerObject { position = new Vector2Int(3, 1), type = TowerTypes.Frost });

        LevelData copy = JsonUtility.FromJson<LevelData>(JsonUtility.ToJson(data));
        // LevelData(3, 5) builds 5 rows of 3 cells, so the width comes first.
        Assert.Equal((5, 3, 20), (copy.field.Length, copy.field[0].cells.Length, copy.Get(1, 2)));
        Assert.Equal(new Vector2Int(1, 2), copy.path1.Single());
        // An unused path comes back as an empty list, not null.
        Assert.Empty(copy.path2);
        Assert.Equal((new Vector2(-1.5f, 2), 105), (copy.objects[0].position, copy.objects[0].type));
        Assert.Equal((new Vector2Int(3, 1), TowerTypes.Frost), (copy.towers[0].position, copy.towers[0].type));
    }
}
