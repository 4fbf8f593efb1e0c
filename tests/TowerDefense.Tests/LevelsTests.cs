/*
 * Checks the shipped level files. Each level loaded in the game scene gets the spawners, towers
 * and wave count its JSON asks for. A field one cell wider and taller still gives a tower stand
 * its own cell. Every path starts beside its start cell, runs straight over road and ends on the
 * end cell. All three tests read the JSON through Read.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelsTests
{
    /// <summary>
    /// Level 99 is skipped in the scene test, but its paths are still checked.
    /// </summary>
    static readonly int[] Levels = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 99 };

    static LevelData Read(int level)
    {
        // A missing file makes .text throw on the null that Resources.Load returns.
        return JsonUtility.FromJson<LevelData>(((TextAsset)Resources.Load("Levels/" + level)).text);
    }

    [Fact]
    public void EveryLevelBuildsInTheGameScene()
    {
        foreach (int level in Levels.Where(l => l != 99))
        {
            Harness.Game(level);
            Harness.Run("wait 1");
            LevelData data = Read(level);
            Assert.Equal("0 / " + new WavesBuilder(level).GetWavesCount(), Harness.Text("Waves"));
            // One spawner is expected per non-empty path, so a level with path1 and path2 filled
            // needs exactly two.
            Assert.Equal(new[] { data.path1, data.path2, data.path3, data.path4 }.Count(p => p.Count > 0), Object.FindObjectsOfType<EnemySpawner>().Length);
            Assert.Equal(data.towers.Count, Object.FindObjectsOfType<TowerController>().Length);
        }
    }

    [Fact]
    public void TowerStandOnAnEvenFieldTakesItsOwnCell()
    {
        // Level 1 with one column and one row more (20 x 10) and a Simple stand at row 5, column 13.
        LevelData data = Read(1), even = new LevelData(20, 10) { path1 = data.path1 };
        for (int row = 0; row < data.field.Length; row++)
        {
            data.field[row].cells.CopyTo(even.field[row].cells, 0);
        }
        even.field[5].cells[13] = (int)BlockType.TowerSimple1;
        // The file is written where Resources.Load finds it so that Harness.Game(29) can load it,
        // and finally deletes it even when an assertion fails.
        string file = Path.Combine(Application.dataPath, "Resources", "Levels", "29.json");
        File.WriteAllText(file, JsonUtility.ToJson(even));
        try
        {
            Harness.Game(29);
            var game = Harness.Find<GameController>();
            Assert.False(game.IsCellEmpty(new Vector2Int(5, 13)));
            Assert.True(game.IsCellEmpty(new Vector2Int(6, 14)));
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void PathsRunOverRoadFromBesideTheStartToTheEnd()
    {
        foreach (int level in Levels)
        {
            LevelData data = Read(level);
            var paths = new[] { data.path1, data.path2, data.path3, data.path4 };
            Assert.NotEmpty(data.path1);
            // Checking stops at the first empty path, and path p + 1 must begin next to a cell
            // holding 10 + p.
            for (int p = 0; p < paths.Length && paths[p].Count > 0; p++)
            {
                List<Vector2Int> path = paths[p];
                Vector2Int first = path[0];
                Assert.True(Enumerable.Range(0, data.field.Length).Any(r => Enumerable.Range(0, data.field[r].cells.Length)
                    .Any(c => data.Get(r, c) == 10 + p && System.Math.Abs(r - first.x) + System.Math.Abs(c - first.y) == 1)), $"level {level} path {p + 1} start");
                for (int i = 1; i < path.Count; i++)
                {
                    Vector2Int a = path[i - 1], b = path[i];
                    Assert.True(a.x == b.x || a.y == b.y, $"level {level} path {p + 1} point {i}");
                    int steps = System.Math.Abs(b.x - a.x) + System.Math.Abs(b.y - a.y);
                    for (int s = 0; s < steps; s++)
                    {
                        // Every cell from a up to but not including b must hold 1. For a = (0, 12)
                        // and b = (0, 10), steps is 2, so (0, 12) and (0, 11) are checked; b is
                        // checked as the next segment's start or by the end check.
                        Assert.Equal(1, data.Get(a.x + (b.x - a.x) * s / steps, a.y + (b.y - a.y) * s / steps));
                    }
                }
                Vector2Int last = path[path.Count - 1];
                Assert.Equal(20, data.Get(last.x, last.y));
            }
        }
    }
}
