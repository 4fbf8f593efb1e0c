/*
 * Follows the tutorials of levels 1, 2 and 5 step by step. After each action it checks which hint
 * label is shown, whether the pointer objects are present, and the gold, lightning and wave texts.
 * Hint names the one visible HintText label, and OpenTowerButtons counts unlocked tower buttons
 * through the private _towerButtons array.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TutorialTests
{
    /// <summary>
    /// The name of the hint label shown, or null when none is.
    /// </summary>
    static string Hint()
    {
        // SingleOrDefault throws if two hint labels are found at once, so overlapping hints fail
        // the test.
        return Object.FindObjectsOfType<Text>().Select(t => t.gameObject.name).SingleOrDefault(n => n.StartsWith("HintText"));
    }

    static int OpenTowerButtons()
    {
        var buttons = (GameObject[])Harness.Get(Harness.Find<InterfaceController>(), "_towerButtons");
        // A button counts as open when its Enabled child is active.
        return buttons.Count(b => b.transform.Find("Enabled").gameObject.activeSelf);
    }

    [Fact]
    public void Level1GuidesTheFirstBuild()
    {
        Harness.Game(1);
        Harness.Run("wait 0.5");
        Assert.Equal("HintText", Hint());
        Assert.NotNull(GameObject.Find("TutorialNode"));
        Harness.Run("click 0 0");
        Assert.Equal("HintText2", Hint());
        Harness.Run("press TowerSimpleButton", "press CancelButton");
        // Cancelling the build shows HintText1 instead of ending the tutorial.
        Assert.Equal("HintText1", Hint());
        Harness.Run("click 0 0", "press TowerSimpleButton", "press TowerSimpleButton");
        Assert.Null(Hint());
        // Buying the tower ends the hints and removes the pointer.
        Assert.Null(GameObject.Find("TutorialNode"));
        Harness.Run("wait 1");
        Assert.Equal("1 / 10", Harness.Text("Waves"));
        // The level-start banner's hide does not cut wave 1's banner short.
        Harness.Run("wait 2");
        Assert.Equal("1 / 10", Harness.Text("NewWaveText"));
    }

    [Fact]
    public void Level2UpgradesTheLevelsTower()
    {
        Harness.Game(2, true);
        Harness.Run("wait 0.5");
        Assert.Equal("HintText3", Hint());
        Assert.NotNull(GameObject.Find("TutorialWorldSpaceHand(Clone)"));
        Assert.Equal(0, OpenTowerButtons());
        Harness.Run("click -1 0");
        Assert.Equal("HintText4", Hint());
        Harness.Run("press SellButton", "press SellButton");
        // After the two Sell presses, gold reads 200; the upgrade then costs 110, leaving 90.
        Assert.Equal("200", Harness.Text("Gold"));
        Harness.Run("press UpgradeButton");
        Assert.Null(Hint());
        Assert.Null(GameObject.Find("TutorialWorldSpaceHand(Clone)"));
        Assert.Equal("90", Harness.Text("Gold"));
        Assert.Equal(2, OpenTowerButtons());
        // The opened towers can be dragged out at once: 90 gold covers a Simple.
        Harness.Run("click -1 0", "drag TowerSimpleButton -5 -1");
        // Dragging the Simple button onto the field builds it for 50 gold, taking 90 down to 40.
        Assert.Equal("40", Harness.Text("Gold"));
        Harness.Run("wait 1");
        Assert.Equal("1 / 12", Harness.Text("Waves"));
    }

    [Fact]
    public void Level5KillsTheTargetsWithFreeLightning()
    {
        Harness.Game(5);
        Harness.Run("wait 0.5");
        var targets = GameObject.FindGameObjectsWithTag("Enemy").Select(t => (Vector2)t.transform.position);
        // The three targets are already placed when the hint appears.
        Assert.Equal(new[] { new Vector2(-7, 1), new Vector2(-7, 0), new Vector2(-8, 0.5f) }, targets);
        Assert.Equal("HintText5", Hint());
        Assert.Equal("Free", Harness.Text("LightningPrice"));
        Harness.Run("drag LightningButton -7 -0.5");
        // Using the lightning starts its two-second timer.
        Assert.Equal("0:02", Harness.Text("LightningTimer"));
        Harness.Run("wait 0.3");
        Assert.Empty(GameObject.FindGameObjectsWithTag("Enemy"));
        Assert.Equal("HintText6", Hint());
        Harness.Run("wait 3");
        // After the tutorial's free shot, the lightning costs 25.
        Assert.Equal("25", Harness.Text("LightningPrice"));
        Assert.Equal("0 / 18", Harness.Text("Waves"));
        Harness.Run("wait 1");
        Assert.Equal("1 / 18", Harness.Text("Waves"));
        Assert.Null(Hint());
    }
}
