// Scene 0, the main menu: the menu panels and buttons, the level-select panel, music, clouds and the
// demo level playing in the background.
using NorleTro.SceneTransition;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Build puts MainMenuController on the canvas first so every button can target it, then passes the
/// panels and purchaser to it with Set. It then fills the level panel and adds music, clouds, the
/// background FakeGameController and the ad helper.
/// </summary>
public static class MenuScene
{
    const int LevelButtonsCount = 12;

    public static void Build()
    {
        Prefabs.Camera();
        var canvas = Kit.Make("Canvas");
        var menu = canvas.Add<MainMenuController>();
        var mainPanel = Kit.Make("MainMenuPanel", canvas);
        var levelPanel = Kit.Make("SelectLevelPanel", canvas, false);
        var iOSPanel = Kit.Make("iOSPanel", canvas, false);

        Kit.Button("StartButton", mainPanel, menu.StartButton, "Play", "start");
        Kit.Button("ShareButton", mainPanel, menu.ShareButton, "Share", "share");
        Kit.Button("RateUsButton", mainPanel, menu.RateUsButton, "Rate us", "rate_us");
        Kit.Button("MoreGamesButton", mainPanel, menu.MiniTDLinkClicked, "More games", "more_games");
        Kit.Button("InstagramButton", mainPanel, menu.InstagramButtonClicked, "Instagram");
        var vkButton = Kit.Button("VKButton", mainPanel, menu.VKButtonClicked, "VK");
        var noAdsButton = Kit.Button("NoAdsButton", mainPanel, menu.NoAdsClicked, "No ads", "no_ads");
        Kit.Button("iOSBuyButton", iOSPanel, menu.iOSBuyNoAdsClicked, "Buy", "buy");
        Kit.Button("iOSRestoreButton", iOSPanel, menu.iOSRestoreNoAdsClicked, "Restore purchases", "restore");
        Kit.Button("iOSBackButton", iOSPanel, menu.iOSBackClicked, "Back", "back");
        var purchaser = Kit.Make("Purchaser").Add<Purchaser>();
        // Only the No ads button and the VK button's object go to the controller; the other
        // buttons reach it only through their click actions.
        menu.Set("_mainMenuPanel", mainPanel, "_selectLevelPanel", levelPanel, "_iOSPanel", iOSPanel,
            "_noAdButton", noAdsButton, "_vkButton", vkButton.gameObject, "_purchaser", purchaser);

        Kit.Label("LevelsTitle", levelPanel, "Levels", "levels");
        var selectLevel = levelPanel.Add<SelectLevelPanelController>();
        var levelButtons = new LevelButtonController[LevelButtonsCount];
        for (int i = 0; i < LevelButtonsCount; i++)
        {
            // level copies i for the closure, because C# shares one i across the loop's
            // iterations. A lambda reading i + 1 directly would see i after the loop, 12, and
            // every button would pass 13. With the copy, Level1 calls LevelClicked(1).
            int level = i + 1;
            levelButtons[i] = LevelButton("Level" + level, levelPanel, () => selectLevel.LevelClicked(level));
        }
        selectLevel.Set("_levelButtons", levelButtons);

        Kit.Label("LoadingText", canvas).gameObject.Add<LoadingText>();
        var music = Kit.Make("MusicPlayer");
        music.Add<AudioSource>();
        // Two clips in this order: Music1 of 120 s and Music2 of 150 s.
        music.Add<MusicPlayer>("_backgroundMusic", new[] { Clip("Music1", 120f), Clip("Music2", 150f) });
        Kit.Make("CloudsGenerator").Add<CloudsGenerator>("_cloudPrefab", Prefabs.Asset("Cloud").Add<Cloud>().gameObject);
        // Enemies are registered before the FakeGameController gets its towers helper, level grid
        // and builder, in the same order GameScene uses.
        Prefabs.RegisterEnemies();
        Kit.Make("FakeGameController").Add<FakeGameController>("_towersHelper", Prefabs.Towers(),
            "_levelGridPrefab", Prefabs.LevelGrid(), "_levelBuilderPrefab", Prefabs.LevelBuilder());
        Kit.Make("AdMobHelper").Add<AdMobHelper>();
    }

    /// <summary>
    /// A level button: the number label, three star icons under Unlocked, and the three lock
    /// overlays, looked up by name by LevelButtonController.
    /// </summary>
    static LevelButtonController LevelButton(string name, GameObject parent, UnityEngine.Events.UnityAction onClick)
    {
        var button = Kit.Button(name, parent, onClick);
        var go = button.gameObject;
        var unlocked = Kit.Make("Unlocked", go);
        for (int i = 1; i <= 3; i++)
        {
            // Star icons start gray with the blank sprite; _fullStarColor yellow and
            // _selectedColor green go to LevelButtonController.
            Kit.Make("StarIcon" + i, unlocked).Add<Image>("sprite", Kit.Blank, "color", Color.gray);
        }
        Kit.Label("StarsNeededText", Kit.Make("LockedByStars", go));
        Kit.Make("LockedByProgress", go);
        Kit.Make("LockedByDevelop", go);
        // Find expects Kit.Button to have made a child named Text; without one it returns null and
        // GetComponent throws.
        return go.Add<LevelButtonController>("_numberText", go.transform.Find("Text").GetComponent<Text>(),
            "_fullStarColor", Color.yellow, "_selectedColor", Color.green);
    }

    static AudioClip Clip(string name, float length)
    {
        return new AudioClip().Set("name", name, "length", length);
    }
}
