/*
 * Plays whole scenes through Harness commands: level 1 won from the menu with stars matching the
 * lives left, and an enemy halting at the end of a route that has no end point. It also covers
 * level 3 lost with no towers and restarted, the star thresholds fed straight into GameController,
 * and the level select's lock markers. State is read back through on-screen texts, saved GameData
 * and private fields reached with Harness.Get and Set.
 */
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class PlayTests
{
    /// <summary>
    /// Each tower here is built by clicking a cell and pressing this twice.
    /// </summary>
    const string BuySimple = "press TowerSimpleButton";

    [Fact]
    public void LevelOnePlayedFromTheMenuIsWon()
    {
        Harness.Menu();
        Harness.Run("press Start", "press Level1", "click 0 0", BuySimple);
        Assert.Equal("150", Harness.Text("Gold"));
        Harness.Run(BuySimple, "click -2 0", BuySimple, BuySimple, "click -4 0", BuySimple, BuySimple, "wait 0.6");
        Assert.Equal("0", Harness.Text("Gold"));
        Assert.Equal("1 / 10", Harness.Text("Waves"));
        Assert.Equal("1 / 10", Harness.Text("NewWaveText"));

        // Three Simple towers cannot hold level 1: kill gold buys more.
        Harness.Run("press SpeedButton");
        // Each pair waits the given seconds, then builds on the given cell with the gold earned
        // from kills.
        foreach (var (wait, cell) in new[] { ("5", "-6 0"), ("4", "4 -1"), ("3", "0 1"), ("6", "-2 1"), ("4", "4 1") })
        {
            Harness.Run("wait " + wait, "click " + cell, BuySimple, BuySimple);
        }
        Harness.Run("wait 70");
        Assert.Equal("1", Harness.Text("WinLevel"));
        int lives = int.Parse(Harness.Text("Lives"));
        // These are the thresholds StarsFollowTheLivesLeft checks: 19 lives or more is 3 stars, 10
        // to 18 is 2, fewer is 1.
        int stars = lives >= 19 ? 3 : lives >= 10 ? 2 : 1;
        Assert.Equal(1, GameData.GetData(DataKey.LevelFinished));
        Assert.Equal(stars, GameData.GetData(DataKey.LevelStars, 1));
        // Every earned star's animator plays ScaleIn, so the number of animators that played it
        // equals the stars.
        Assert.Equal(stars, Object.FindObjectsOfType<Animator>().Count(a => a.calls.Contains("Play ScaleIn")));

        Harness.Run("press NextLevelButton");
        Assert.Equal("0 / 12", Harness.Text("Waves"));
    }

    [Fact]
    public void EnemyWaitsAtTheLastPointOfARouteWithNoEndPoint()
    {
        Harness.Game(1);
        // Down from (0, 12) to (0, 10), then right to (2, 10), away from the level's end point.
        var route = new PathFinder();
        route.AddMovePoint(new Vector3(0, 10), 1);
        route.AddMovePoint(new Vector3(2, 10), 2);
        Transform enemy = new EnemyBuilder(route, new Vector3(0, 12)).CreateEnemy(EnemyType.Normal, 10, 1, false, null).transform;
        // The wait runs on a task with a ten-second limit, so a frame loop that never ends fails
        // the test instead of hanging it.
        Assert.True(Task.Run(() => Harness.Run("wait 4")).Wait(10000), "the frames hang");
        Vector3 end = enemy.position;
        Harness.Run("wait 1");
        // The enemy has reached x = 2, the route's last point, and has not moved in the following
        // second.
        Assert.Equal((2f, end), (end.x, enemy.position));
    }

    [Fact]
    public void LevelLeftWithoutTowersIsLost()
    {
        Harness.Game(3);
        // Builds a Frost tower and sells it back, leaving 140 gold and no towers.
        Harness.Run("click -6 0", "press TowerFrostButton", "press TowerFrostButton", "click -6 0", "press SellButton", "press SellButton");
        Assert.Equal("140", Harness.Text("Gold"));
        Harness.Run("press SpeedButton", "wait 30");
        Assert.Equal("Defeat", Harness.Text("LoseTitle"));
        Assert.Equal("0", Harness.Text("Lives"));
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(0, GameData.GetData(DataKey.LevelFinished));

        Harness.Run("press LoseRestartButton", "wait 1");
        Assert.Equal(1, Time.timeScale);
        Assert.Equal("20", Harness.Text("Lives"));
    }

    [Fact]
    public void StarsFollowTheLivesLeft()
    {
        Harness.Game(1);
        var game = Harness.Find<GameController>();
        foreach (var (lives, stars) in new[] { (9, 1), (10, 2), (18, 2), (19, 3) })
        {
            // With _currentWave at 10, level 1's last wave, WaveEnded opens the win screen. The
            // lives sit on either side of each threshold: 9 and 10, 18 and 19.
            game.Set("_currentWave", 10, "_lives", lives);
            game.WaveEnded();
            Harness.Run("wait 1.1");
            Assert.Equal(stars, Harness.Get(Harness.Find<WinGameScreenController>(), "_starsCount"));
        }
    }

    [Fact]
    public void LevelSelectShowsWhyLevelsAreLocked()
    {
        Harness.Fresh();
        GameData.SetData(DataKey.LevelFinished, 2);
        GameData.SetData(DataKey.LevelStars, 1, 1);
        Host.Start();
        Harness.Run("press Start", "press Level3");
        // Level 3 is locked by stars, so pressing it leaves the menu scene active.
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);

        GameObject Part(int level, string name) => GameObject.Find("Level" + level).transform.Find(name).gameObject;
        // Level 1's single star colours the first icon yellow and leaves the second gray.
        Assert.Equal(Color.yellow, Part(1, "Unlocked").transform.Find("StarIcon1").GetComponent<Image>().color);
        Assert.Equal(Color.gray, Part(1, "Unlocked").transform.Find("StarIcon2").GetComponent<Image>().color);
        Assert.True(Part(2, "Unlocked").activeSelf);
        Assert.True(Part(3, "LockedByStars").activeSelf);
        Assert.Equal("3", Part(3, "LockedByStars").GetComponentInChildren<Text>().text);
        Assert.True(Part(4, "LockedByProgress").activeSelf);
        Assert.True(Part(10, "LockedByDevelop").activeSelf);

        Harness.Run("press Level2");
        Assert.Equal("0 / 12", Harness.Text("Waves"));
    }
}
