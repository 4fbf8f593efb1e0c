using UnityEngine;
using Xunit;

public class AbilityTests
{
    /// <summary>
    /// Plays the level with crystals saved: builds a tower to start the waves and waits for the
    /// first enemies; returns the first enemy's position.
    /// </summary>
    static Vector3 Play(int level, int crystals, string plot)
    {
        Harness.Menu((DataKey.CrystalsCount, crystals));
        Harness.Run("scene Game " + level, "wait 1", "click " + plot, "press TowerSimpleButton", "press TowerSimpleButton", "wait 3");
        return GameObject.FindGameObjectsWithTag("Enemy")[0].transform.position;
    }

    /// <summary>
    /// Drags the ability button so that the point it acts on (the pointer plus the finger offset)
    /// is the given one.
    /// </summary>
    static void Drag(string button, Vector3 point)
    {
        Harness.Run($"drag {button} {point.x} {point.y - 1}");
    }

    [Fact]
    public void LightningStrikesChainForCrystalsAndReloads()
    {
        Vector3 enemy = Play(6, 60, "-5 0");
        var button = GameObject.Find("LightningButton").GetComponent<GameButton>();
        var abilities = Harness.Find<SpecialAbilitiesController>();
        Assert.True(button.IsInteractable());

        Drag("LightningButton", enemy);
        var cursor = (GameObject)Harness.Get(abilities, "_lightningCursour");
        Assert.True(Vector2.Distance(enemy, cursor.transform.position) < 0.01f);
        Assert.False(cursor.activeSelf);
        // Camera panning and grid clicks, off during the drag, are back.
        Assert.True((bool)Harness.Get(Harness.Find<MoveByDrag>(), "_isActive"));
        Assert.True(Harness.Find<EditorGrid>().enabled);
        Assert.Equal("35", Harness.Text("Crystals"));
        Assert.Equal(35, GameData.GetData(DataKey.CrystalsCount));
        Assert.Equal("1:00", Harness.Text("LightningTimer"));
        Harness.Run("wait 1");
        // The strike and its jumps kill several enemies, 8 gold each.
        Assert.True(int.Parse(Harness.Text("Gold")) >= 200 + 2 * 8);
        Assert.Equal("0:59", Harness.Text("LightningTimer"));

        // Reloading: the button is locked though crystals cover the price.
        Assert.False(button.IsInteractable());
        Drag("LightningButton", GameObject.FindGameObjectsWithTag("Enemy")[0].transform.position);
        Assert.Equal("35", Harness.Text("Crystals"));

        Harness.Run("press SpeedButton", "wait 15");
        Assert.Null(Harness.Text("LightningTimer"));
        Assert.Equal("25", Harness.Text("LightningPrice"));
        Assert.True(button.IsInteractable());

        // Crystals falling short of the price lock it again.
        Drag("FrostBlastButton", Vector3.zero);
        Assert.Equal("10", Harness.Text("Crystals"));
        Assert.False(button.IsInteractable());
    }

    [Fact]
    public void FrostBlastSlowsEnemiesInRangeForFourSeconds()
    {
        Vector3 enemy = Play(6, 30, "-5 0");
        Drag("FrostBlastButton", enemy);
        Harness.Run("wait 0.1");
        Assert.Equal("5", Harness.Text("Crystals"));
        Assert.Null(Harness.Text("LightningTimer"));
        var slowed = GameObject.FindGameObjectsWithTag("Enemy")[0].GetComponent<EnemyController>();
        Assert.Equal(0.55f, (float)Harness.Get(slowed, "_speedRatio"), 3);
        Assert.Equal(2, Object.FindObjectsOfType<TowerController>().Length);
        Harness.Run("wait 4");
        Assert.Single(Object.FindObjectsOfType<TowerController>());
        Assert.Equal(1f, (float)Harness.Get(slowed, "_speedRatio"));
    }

    [Fact]
    public void KilledEnemyDropsACrystalThatAClickCollects()
    {
        Vector3 enemy = Play(6, 60, "-5 0");
        Drag("LightningButton", enemy);
        Assert.Equal("35", Harness.Text("Crystals"));
        // A kill drops a crystal by chance: towers by the road kill until one does.
        foreach (string plot in new[] { "-6 1", "-5 1", "-4 1", "-3 1" })
        {
            Harness.Run("click " + plot, "press TowerSimpleButton", "press TowerSimpleButton");
        }
        for (int second = 0; second < 90 && Harness.Find<DropItem>() == null; second++)
        {
            Harness.Run("wait 1");
        }
        Vector3 crystal = Harness.Find<DropItem>().transform.position;
        Assert.Equal(-1, crystal.z);

        Harness.Run($"click {crystal.x} {crystal.y}");
        Assert.Null(Harness.Find<DropItem>());
        Assert.Equal("36", Harness.Text("Crystals"));
        Assert.Equal(36, GameData.GetData(DataKey.CrystalsCount));
    }

    [Fact]
    public void AbilitiesStayLockedBelowLevel5()
    {
        Vector3 enemy = Play(4, 60, "-5 -2");
        foreach (string name in new[] { "LightningButton", "FrostBlastButton" })
        {
            var button = GameObject.Find(name);
            Assert.False(button.GetComponent<GameButton>().IsInteractable());
            Assert.True(button.transform.Find("Disabled").gameObject.activeSelf);
            Drag(name, enemy);
        }
        Assert.Equal("60", Harness.Text("Crystals"));
        Assert.Null(Harness.Text("LightningPrice"));
        Assert.Single(Object.FindObjectsOfType<TowerController>());

        Harness.Run("scene Game 5");
        Assert.True(GameObject.Find("LightningButton").GetComponent<GameButton>().IsInteractable());
        Assert.Equal("Free", Harness.Text("LightningPrice"));
    }
}
