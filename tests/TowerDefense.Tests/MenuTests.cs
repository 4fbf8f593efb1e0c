/*
 * Drives the main menu to check when interstitial ads, the No Ads purchase, the menu's demo waves
 * and the Rate Us and Community screens appear. Saved progress is handed to Harness.Menu. Console
 * output is captured by Output and searched for logged events, and Screens reloads the game scene
 * to see which screens it opened.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void StartShowsOneInterstitialPerMenuVisitFromThreeLevelsUnlessNoAdsIsOwned()
    {
        // Two finished levels give no ad, three give one, and owning NoAd gives none.
        Assert.Equal(0, Interstitials((DataKey.LevelFinished, 2)));
        Assert.Equal(1, Interstitials((DataKey.LevelFinished, 3)));
        Assert.Equal(0, Interstitials((DataKey.LevelFinished, 3), (DataKey.NoAd, 1)));

        Harness.Menu((DataKey.NoAd, 1));
        Assert.False(Host.FindButton("NoAdsButton").interactable);
        Harness.Run("scene Game 3");
        // With NoAd owned, the game scene keeps no _admobHelper.
        Assert.Null(Harness.Get(Harness.Find<GameController>(), "_admobHelper"));
    }

    [Fact]
    public void NoAdsPurchaseGoesUnpaid()
    {
        Harness.Menu();
        Assert.Contains("Purchaser: nothing bought", Output(() => Harness.Run("press NoAdsButton")));
        // The failed purchase leaves NoAd at 0 and the button still usable.
        Assert.Equal(0, GameData.GetData(DataKey.NoAd));
        Assert.True(Host.FindButton("NoAdsButton").interactable);
    }

    [Fact]
    public void MenuDemoSendsItsFirstWaveAndTheNextEighteenSecondsLater()
    {
        Harness.Menu();
        Harness.Run("wait 2");
        Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<EnemyController>());
        Harness.Run("wait 15");
        // Seventeen seconds in, the first wave's enemies are all gone; two seconds later the next
        // wave has arrived.
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<EnemyController>());
        Harness.Run("wait 2");
        Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<EnemyController>());
    }

    [Fact]
    public void RateUsShowsOnceFromTenLevelsThenCommunityOnceForARussianPlayerFromThirty()
    {
        Harness.Menu((DataKey.LevelFinished, 9));
        Assert.Equal("", Screens());
        GameData.SetData(DataKey.LevelFinished, 30);
        // Each Screens call reloads the game scene, so the empty result that follows shows Rate Us
        // is offered once.
        Assert.Equal("RateUs", Screens());
        Assert.Equal("", Screens());
        CultureInfo culture = CultureInfo.CurrentUICulture;
        try
        {
            // Switching the UI culture to ru-RU makes the Community screen appear, and finally
            // restores the previous culture for later tests.
            CultureInfo.CurrentUICulture = new CultureInfo("ru-RU");
            Assert.Equal("Community", Screens());
            Assert.Contains("DeveloperCommunityScreenDone joined=False", Output(() => Harness.Run("press CommunityLaterButton")));
            Assert.Null(GameObject.Find("CommunityScreen"));
            Assert.Equal("", Screens());
        }
        finally
        {
            CultureInfo.CurrentUICulture = culture;
        }
    }

    static int Interstitials(params (DataKey, int)[] saved)
    {
        Harness.Menu(saved);
        // A second Start in the same visit (the hidden main panel keeps the user from pressing it).
        string output = Output(() => { Harness.Run("press StartButton"); Harness.Find<MainMenuController>().StartButton(); });
        // Split yields one more piece than there are matches, so two logged ads give three pieces
        // and a count of 2.
        return output.Split("interstitial shown").Length - 1;
    }

    /// <summary>
    /// Loads the game scene and names the developer screens it shows.
    /// </summary>
    static string Screens()
    {
        Harness.Run("scene Game 3");
        return (GameObject.Find("RateUsScreen") != null ? "RateUs" : "") + (GameObject.Find("CommunityScreen") != null ? "Community" : "");
    }

    static string Output(Action action)
    {
        TextWriter console = Console.Out;
        var writer = new StringWriter();
        Console.SetOut(writer);
        try
        {
            action();
        }
        finally
        {
            // Restoring in finally keeps a throwing action from leaving Console writing into the
            // StringWriter.
            Console.SetOut(console);
        }
        return writer.ToString();
    }
}
