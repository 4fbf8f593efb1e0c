using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ControlsTests
{
    [Fact]
    public void SelectedTowerUpgradesAndSellsOnTheSecondTap()
    {
        Harness.Game(3);
        Harness.Run("click -7 1", "press TowerSimpleButton", "press TowerSimpleButton", "click -7 1");
        Assert.Equal("150", Harness.Text("Gold"));
        Assert.Equal(("20", "6", "110"), (Harness.Text("SellPrice"), Harness.Text("Damage"), Harness.Text("PriceText")));
        Assert.NotNull(GameObject.Find("RangeCircle(Clone)"));

        // Clicking a road deselects; the tower can be selected again.
        Harness.Run("click -8 1");
        Assert.Null(Harness.Text("SellPrice"));
        Assert.Null(GameObject.Find("RangeCircle(Clone)"));
        Harness.Run("click -7 1", "press UpgradeButton");
        Assert.Equal(("40", "80", "18"), (Harness.Text("Gold"), Harness.Text("SellPrice"), Harness.Text("Damage")));
        Assert.Equal(2, Harness.Find<TowerController>().GetLevel());
        Assert.NotNull(Harness.Text("UpgradeLocked"));

        Harness.Run("press SellButton");
        Assert.Equal(new Color(1f, 0.58f, 0.58f), GameObject.Find("SellButton").GetComponent<Image>().color);
        Assert.Equal("40", Harness.Text("Gold"));
        Harness.Run("press SellButton");
        Assert.Equal((40 + TowersHelper.GetSellPrice(TowerTypes.Simple, 2)).ToString(), Harness.Text("Gold"));
        Assert.Null(Harness.Find<TowerController>());
        Harness.Run("click -7 1");
        Assert.NotNull(GameObject.Find("BuyTowerPanel"));

        // Near the top edge the panel's content goes below the tower, near the bottom above it.
        var ui = Harness.Find<InterfaceController>();
        var content = ((SelectedTowerPanel)Harness.Get(ui, "_currentTowerPanel")).transform.Find("Content");
        ui.ShowCurrentTowerPanelWithUpgradePrice(new Vector2(0, 4), -1, 0, 0, 0, 0);
        Assert.Equal("(0.00, -1.50, 0.00)", content.localPosition.ToString());
        ui.ShowCurrentTowerPanelWithUpgradePrice(new Vector2(0, -4), -1, 0, 0, 0, 0);
        Assert.Equal("(0.00, 1.50, 0.00)", content.localPosition.ToString());
    }

    [Fact]
    public void TowerSoldJustAfterAShotSoundTakesItOutOfTheCount()
    {
        Harness.Game(3);
        Harness.Run("click -7 1", "press TowerSimpleButton", "press TowerSimpleButton");
        for (int frame = 0; frame < 1000 && TowerController.sShotsWithSoundWhileLastMoment == 0; frame++)
        {
            Harness.Run("wait 0.02");
        }
        Assert.Equal(1, TowerController.sShotsWithSoundWhileLastMoment);
        Harness.Run("click -7 1", "press SellButton", "press SellButton");
        Assert.Null(Harness.Find<TowerController>());
        Assert.Equal(0, TowerController.sShotsWithSoundWhileLastMoment);
    }

    [Fact]
    public void ClickModeBuildsOnEveryPlotShapeWithinTheGoldAndTheUpgradeCap()
    {
        // (-7, 2) is a corner plot; the Big preview past the gold goes with the panel.
        Harness.Game(4);
        Harness.Run("click -7 2", "press TowerFrostButton", "press TowerFrostButton", "click -5 1", "press TowerBigButton", "press TowerBigButton");
        Assert.Equal("80", Harness.Text("Gold"));
        Assert.Equal(TowerTypes.Frost, Assert.Single(UnityEngine.Object.FindObjectsOfType<TowerController>()).GetTowerType());
        Assert.Null(GameObject.Find("BuyTowerPanel"));

        // A Big preview (rows 4 and 5) swapped for a Simple one frees row 4.
        Harness.Game(7);
        Harness.Run("click -6 0", "press TowerBigButton", "press TowerSimpleButton");
        Assert.True(Harness.Find<GameController>().IsCellEmpty(new Vector2Int(4, 4)));

        // Level 1 caps upgrades at level 1.
        Harness.Game(1);
        Harness.Run("click 0 0", "press TowerSimpleButton", "press TowerSimpleButton", "wait 40", "click 0 0", "press UpgradeButton");
        Assert.Equal(("150", "6"), (Harness.Text("Gold"), Harness.Text("Damage")));
        Assert.Equal(1, Harness.Find<TowerController>().GetLevel());
    }

    [Fact]
    public void PauseStopsTimeAndResumeBringsBackTheSpeed()
    {
        Harness.Menu();
        GameData.SetData(DataKey.LevelStars, 1, 3);
        GameData.SetData(DataKey.LevelStars, 2, 2);
        Harness.Run("scene Game 3", "click -7 1", "press TowerSimpleButton", "press TowerSimpleButton", "press SpeedButton");
        Image speed = GameObject.Find("SpeedButton").GetComponent<Image>();
        Sprite[] sprites = (Sprite[])Harness.Get(Harness.Find<InterfaceController>(), "_speedButtonsSprites");
        Assert.Equal((4f, sprites[1]), (Time.timeScale, speed.sprite));

        var log = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(log);
        try
        {
            Harness.Run("press PauseButton");
            Assert.Equal((0f, "5"), (Time.timeScale, Harness.Text("PauseStars")));
            Harness.Run("press ResumeButton", "wait 10");
            Assert.NotEqual("20", Harness.Text("Lives"));
            Harness.Run("key Escape");
            Assert.Equal(0f, Time.timeScale);
            Harness.Run("key Escape", "press PauseButton", "press ResumeButton");
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Null(GameObject.Find("PausePanel"));
        Assert.Equal(4f, Time.timeScale);
        // One interstitial per level, at the first pause after a life is lost.
        Assert.Single(Regex.Matches(log.ToString(), "interstitial"));

        Harness.Run("press SpeedButton");
        Assert.Equal((1f, sprites[0]), (Time.timeScale, speed.sprite));
    }

    [Fact]
    public void SwipePansTheCameraWithinTheLevel()
    {
        Harness.Game(1);
        Transform camera = Camera.main.transform;
        Harness.Run("swipe -4 3 -8 3");
        Assert.Equal("(-4.00, 2.00, -10.00)", camera.position.ToString());
        Harness.Run("swipe -4 3 -20 -8");
        Assert.Equal("(9.00, 4.00, -10.00)", camera.position.ToString());
    }

    [Fact]
    public void DraggedTowerIsBuiltOnThePlotAboveTheFinger()
    {
        Harness.Game(1, true);
        // The plot is off the screen: the field scrolls while the finger waits at the edge.
        Harness.Run("drag TowerBigButton 4 -1", "wait 1");
        Assert.InRange(Camera.main.WorldToScreenPoint(new Vector3(4, -1, 0)).x, 0, Screen.width);
        Assert.Equal(("50", "1 / 10"), (Harness.Text("Gold"), Harness.Text("Waves")));
        Assert.Equal(new Vector3(4, -0.5f, 0), Harness.Find<TowerController>().transform.position);
        var grid = (ITower[,])Harness.Get(Harness.Find<GameController>(), "_gameObjectsGrid");
        Assert.NotNull(grid[4, 13]);
        Assert.NotNull(grid[5, 13]);
        // The cursor took the tower's size (1 x 2) and range (2) and is hidden again.
        Assert.Equal(new Vector3(1, 2, 1), GameObject.Find("Cursors").transform.Find("Cursor").localScale);
        Assert.Equal(new Vector3(4, 2, 0), GameObject.Find("Cursors").transform.Find("Cursor").Find("CursorRange").localScale);
        Assert.Null(GameObject.Find("Cursor"));
    }

    [Fact]
    public void DropOnARoadOrOffTheGridOrWithoutGoldBuildsNothing()
    {
        Harness.Game(1, true);
        Harness.Run("drag TowerSimpleButton -1 -1", "drag TowerSimpleButton -5 5");
        Assert.Equal("150", Harness.Text("Gold"));
        Assert.Null(Harness.Find<TowerController>());
        Harness.Run("drag TowerBigButton 0 -1", "drag TowerBigButton 2 -1");
        Assert.Equal("50", Harness.Text("Gold"));
        Assert.Single(UnityEngine.Object.FindObjectsOfType<TowerController>());
        Assert.Null(GameObject.Find("Cursor"));
    }
}
