// Scene 1, "Game": the level the player plays, with its HUD, panels and screens, built in code as
// the scene file would hold it.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Build lays the scene out in dependency order: the camera and shared services, the cursors, and
/// the canvas with the HUD and the rate-us and community screens. Next comes the GameController,
/// which is handed those objects. The ability panel and the rest of the interface come last, and
/// their helpers wire their own controllers.
/// </summary>
public static class GameScene
{
    /// <summary>
    /// The build mode the next game scene is built with (the host's buildmode command).
    /// </summary>
    public static bool DragMode;

    public static void Build()
    {
        var camera = Prefabs.Camera();
        // This one MoveByDrag instance goes to both GameController and SpecialAbilitiesController.
        var moveByDrag = camera.Add<MoveByDrag>();
        // The width scaler is given the camera object's own Camera component.
        camera.Add<MyCameraWidthScale>("_camera", camera.GetComponent<Camera>());
        camera.Add<MyScreenCapture>();
        Kit.Make("AdMobHelper").Add<AdMobHelper>();
        // Each clip comes from Clip below, named as given and one second long.
        Kit.Make("SoundController").Add<SoundController>("_towerBuildClip", Clip("TowerBuild"), "_enemyEndClip", Clip("EnemyEnd"),
            "_crystalCollectedClip", Clip("CrystalCollected"), "_bigLightningClip", Clip("BigLightning"));
        Prefabs.RegisterEnemies();
        TowersHelper towers = Prefabs.Towers();

        // The range marker is made under the cursor and the tower cursor under the cursor's
        // parent. Hiding the cursor therefore hides the range with it but leaves the tower cursor
        // to be switched on its own.
        var cursor = Prefabs.Asset("Cursor", Kit.Make("Cursors"));
        var range = Prefabs.Asset("CursorRange", cursor);
        var towerCursor = Prefabs.Asset("TowerCursor", cursor.transform.parent.gameObject);
        cursor.SetActive(false);
        towerCursor.SetActive(false);
        var highlight = Kit.Make("HighlightCell", null, false);
        highlight.Add<LineRenderer>();

        var ui = Kit.Make("Canvas");
        var hud = Kit.Make("Hud", ui);
        Text crystals = Kit.Label("Crystals", hud);
        var rateUs = Kit.Make("RateUsScreen", ui, false);
        Kit.Label("RateUsTitle", rateUs, "", "rate_us_title");
        // Closing only deactivates the screen; no controller is told.
        Kit.Button("RateUsCloseButton", rateUs, () => rateUs.SetActive(false), "", "later");
        var community = Kit.Make("CommunityScreen", ui, false);
        var join = community.Add<JoinCommunityScreenController>();
        Kit.Label("CommunityTitle", community, "", "community_title");
        // Go and Later both call into the JoinCommunityScreenController on this same screen.
        Kit.Button("CommunityGoButton", community, join.GoClicked, "", "go");
        Kit.Button("CommunityLaterButton", community, join.LazyClicked, "", "later");

        // Everything the controller is handed exists by now. DragMode true gives
        // BuildMode.DragFromUI, and false gives ClickOnCellAndChoose.
        var game = Kit.Make("GameController").Add<GameController>(
            "_levelGridPrefab", Prefabs.LevelGrid(), "_towersHelper", towers, "_levelBuilderPrefab", Prefabs.LevelBuilder(),
            "_developerRateUsScreen", rateUs, "_developerCommunityJoinScreen", community, "_moveByDragCamera", moveByDrag,
            "_highlightCell", highlight, "_buildMode", DragMode ? BuildMode.DragFromUI : BuildMode.ClickOnCellAndChoose,
            "_cursorTransform", cursor.transform, "_towerTransform", towerCursor.transform, "_cursorRangeTransform", range.transform);

        // Abilities reuse the HUD's Crystals label, the shared MoveByDrag and the same towers
        // helper.
        BuildAbilities(ui, crystals, moveByDrag, towers);
        BuildInterface(ui, hud);
    }

    static void BuildAbilities(GameObject ui, Text crystals, MoveByDrag moveByDrag, TowersHelper towers)
    {
        var panel = Kit.Make("Abilities", ui);
        // The crystal asset gets DropItem and a 0.6 by 0.6 box, and is handed over as
        // _itemPrefabToDrop.
        var crystal = Prefabs.Asset("Crystal");
        crystal.Add<DropItem>();
        crystal.Box(0.6f, 0.6f);
        var line = Engine.Prefab("SkyLightningLine");
        line.Add<LineRenderer>();
        var lightning = Engine.Prefab("SkyLightning");
        lightning.Add<Lightning>("_lightningPrefab", line, "FromSky", true);
        var lightningButton = SkillButton(panel, "LightningButton", 1);
        // Find relies on the Enabled child made in GameButton. Renaming that child there would
        // make Find return null and this line throw.
        var timer = Kit.Label("LightningTimer", lightningButton.transform.Find("Enabled").gameObject);
        // The timer starts hidden, and the price label starts as 25.
        timer.gameObject.SetActive(false);
        var price = Kit.Label("LightningPrice", lightningButton.transform.Find("Enabled").gameObject, "25");
        var cursors = Kit.Make("AbilityCursors");
        var lightningCursor = Prefabs.Asset("LightningCursor", cursors);
        var frostBlastCursor = Prefabs.Asset("FrostBlastCursor", cursors);
        lightningCursor.SetActive(false);
        frostBlastCursor.SetActive(false);
        // _skillsButtons holds lightning then frost blast, matching skill numbers 1 and 2. The
        // frost blast prefab is the towers helper's Frost tower prefab.
        Kit.Make("SpecialAbilities").Add<SpecialAbilitiesController>(
            "_itemPrefabToDrop", crystal, "_crystalsCounterText", crystals,
            "_skillsButtons", new[] { lightningButton, SkillButton(panel, "FrostBlastButton", 2) },
            "_moveByDragCamera", moveByDrag, "_lightningPrefab", lightning, "_lightningCursour", lightningCursor,
            "_frostBlastPrefab", towers.GetTowerPrefab(TowerTypes.Frost), "_frostBlastCursour", frostBlastCursor,
            "_lightningTimerText", timer, "_lightningPrice", price.gameObject);
    }

    /// <summary>
    /// A button with Enabled (holding PriceText) and Disabled children, as GameButton expects.
    /// </summary>
    static GameObject GameButton(GameObject parent, string name, UnityEngine.Events.UnityAction onClick)
    {
        // The click action goes to Kit.Button; a null action, as SkillButton passes, gives a
        // button with nothing attached.
        var go = Kit.Button(name, parent, onClick).gameObject;
        var enabled = Kit.Make("Enabled", go);
        Kit.Label("PriceText", enabled);
        // Disabled is made with false like the other hidden objects; UpgradeLocked is later placed
        // in it for the upgrade button.
        Kit.Make("Disabled", go, false);
        // _defaultColor is white and _noninteractingColor is gray, and the image list holds just
        // the button's own Image.
        go.Add<GameButton>("_defaultColor", Color.white, "_noninteractingColor", Color.gray, "_imagesToChangeColor", new[] { go.GetComponent<Image>() });
        return go;
    }

    static GameObject SkillButton(GameObject parent, string name, int number)
    {
        // Skill buttons get no click action; DragButton carries their number instead.
        var go = GameButton(parent, name, null);
        go.Add<DragButton>("_number", number);
        return go;
    }

    static void BuildInterface(GameObject ui, GameObject hud)
    {
        // The controller is made first so the button actions below can point at it. Its fields are
        // set last, in the Set call, once every panel and label exists.
        var controller = Kit.Make("InterfaceController").Add<InterfaceController>();
        var bottom = Kit.Make("BottomPanel", ui);
        // In drag mode the buy panel sits under the bottom panel and is made with true; otherwise
        // it goes straight under the canvas with false.
        var buyPanel = Kit.Make("BuyTowerPanel", DragMode ? bottom : ui, DragMode);
        // Types 1 to 7 name the buttons through TowerTypes, so 3 gives "Tower" + (TowerTypes)3 +
        // "Button", and a value with no enum member prints as its number. Each lambda keeps its
        // own type. ToArray builds the buttons once here, since Select alone would build them
        // again on every enumeration.
        var towerButtons = Enumerable.Range(1, 7).Select(type =>
        {
            // In drag mode the bottom buttons are dragged onto the field, not tapped.
            if (!DragMode)
            {
                return GameButton(buyPanel, "Tower" + (TowerTypes)type + "Button", () => controller.SelectBuyTowerButton(type));
            }
            var button = GameButton(buyPanel, "Tower" + (TowerTypes)type + "Button", null);
            // The drag number is the tower type itself, 1 to 7.
            button.Add<DragButton>("_number", type);
            return button;
        }).ToArray();
        var cancel = Kit.Make("CancelPanel", ui);
        Kit.Button("CancelButton", cancel, controller.CancelBuildButton, "", "back");

        var selected = Kit.Make("SelectedTowerPanel", ui, false);
        var content = Kit.Make("Content", selected);
        var sellButton = Kit.Button("SellButton", content, controller.SellButton, "", "sell");
        var upgradeButton = GameButton(content, "UpgradeButton", controller.UpgradeButton);
        // UpgradeLocked sits in the upgrade button's Disabled child.
        Kit.Label("UpgradeLocked", upgradeButton.transform.Find("Disabled").gameObject);
        // These three labels go both to SelectedTowerPanel and, in the Set call, to the
        // InterfaceController, so both hold the same Text objects.
        Text sellPrice = Kit.Label("SellPrice", content), damage = Kit.Label("Damage", content), delay = Kit.Label("Delay", content);
        var panel = selected.Add<SelectedTowerPanel>("_sellPriceText", sellPrice, "_damageText", damage, "_delayText", delay,
            "_slowText", Kit.Label("Slow", content), "_upgradeButton", upgradeButton.GetComponent<GameButton>(),
            "_sellButtonImage", sellButton.GetComponent<Image>(), "_content", content.transform);

        // The button starts with its own 100x50 sprite, separate from the two in
        // _speedButtonsSprites (100x50 and 120x50). A click hands this Image to SpeedButton.
        var speedImage = Kit.Make("SpeedButton", hud).Add<Image>("sprite", Speed(100, 50));
        speedImage.rectTransform.sizeDelta = new Vector2(160, 80);
        speedImage.gameObject.Add<Button>().onClick.AddListener(() => controller.SpeedButton(speedImage));
        Kit.Button("PauseButton", hud, controller.PauseButton, "", "pause");
        var pause = Kit.Make("PausePanel", ui, false);
        Kit.Label("PauseTitle", pause, "", "pause");
        Kit.Button("ResumeButton", pause, controller.ResumeButton, "", "resume");
        Kit.Button("PauseRestartButton", pause, controller.RestartButton, "", "restart");
        Kit.Button("PauseMainMenuButton", pause, controller.MainMenuButton, "", "main_menu");

        var hint = Kit.Make("StartGameHint", ui, false);
        // Seven hints, all hidden. When i is 0 the label is HintText with key hint0; i from 1 to 6
        // gives HintText1 to HintText6 with keys hint1 to hint6.
        for (int i = 0; i <= 6; i++)
        {
            Kit.Label(i == 0 ? "HintText" : "HintText" + i, hint, "", "hint" + i).gameObject.SetActive(false);
        }
        var tutorial = Kit.Make("TutorialNode", ui, false);
        Kit.Make("TutorialHand", tutorial).Add<Animator>();
        var worldHand = Prefabs.Asset("TutorialWorldSpaceHand");
        worldHand.Add<Animator>();

        var win = Kit.Make("WinScreen", ui, false);
        Kit.Label("WinTitle", win, "", "victory");
        // Star1 to Star3 in order, each with an animated StarImage child. The array keeps that
        // order for WinGameScreenController.
        var stars = Enumerable.Range(1, 3).Select(i => Kit.Make("Star" + i, win)).ToArray();
        foreach (var star in stars)
        {
            Kit.Make("StarImage", star).Add<Animator>();
        }
        win.Add<WinGameScreenController>("_stars", stars, "_levelText", Kit.Label("WinLevel", win));
        Kit.Button("NextLevelButton", win, controller.NextLevelButton, "", "next_level");
        Kit.Button("WinRestartButton", win, controller.RestartButton, "", "restart");
        Kit.Button("WinMainMenuButton", win, controller.MainMenuButton, "", "main_menu");
        var lose = Kit.Make("LoseScreen", ui, false);
        Kit.Label("LoseTitle", lose, "", "defeat");
        Kit.Button("LoseRestartButton", lose, controller.RestartButton, "", "restart");
        Kit.Button("LoseMainMenuButton", lose, controller.MainMenuButton, "", "main_menu");

        var wavePanel = Kit.Make("NewWavePanel", ui, false);
        var block1 = Kit.Make("Block1", wavePanel);
        var block2 = Kit.Make("Block2", wavePanel);
        // _enemySprites holds Kit.Blank six times, the same object in every slot.
        wavePanel.Add<NewWavePanelController>("_waveText", Kit.Label("NewWaveText", wavePanel),
            "_health1Text", Kit.Label("Health1", block1), "_health2Text", Kit.Label("Health2", block2),
            "_image1", block1.Add<Image>(), "_image2", block2.Add<Image>(),
            "_enemySprites", Enumerable.Repeat(Kit.Blank, 6).ToArray(), "_block1", block1, "_block2", block2);

        // This is the final wiring. The Animators for the bottom and cancel panels are created
        // here, and _towerButtons gets the seven buttons in type order 1 to 7.
        controller.Set("_goldText", Kit.Label("Gold", hud), "_livesText", Kit.Label("Lives", hud), "_wavesText", Kit.Label("Waves", hud),
            "_newWavePanelController", wavePanel.GetComponent<NewWavePanelController>(),
            "_sellTowerButtonPriceText", sellPrice, "_attackDamageTowerText", damage, "_attackDelayTowerText", delay, "_starsPauseText", Kit.Label("PauseStars", pause),
            "_buyTowerPanel", buyPanel, "_bottomPanelAnimator", bottom.Add<Animator>(), "_cancelActionPanelAnimator", cancel.Add<Animator>(),
            "_currentTowerPanel", panel, "_pausePanel", pause, "_startGameHint", hint, "_tutorialNode", tutorial,
            "_tutorialWorldSpaceHandPrefab", worldHand, "_winGameScreen", win, "_looseGameScreen", lose,
            "_enemyIconSimple", Kit.Blank, "_enemyIconFast", Kit.Blank, "_enemyIconSlow", Kit.Blank,
            "_speedButtonsSprites", new[] { Speed(100, 50), Speed(120, 50) }, "_towerButtons", towerButtons);
    }

    /// <summary>
    /// A one-second clip; only its name and length are set.
    /// </summary>
    static AudioClip Clip(string name)
    {
        return new AudioClip().Set("name", name, "length", 1f);
    }

    /// <summary>
    /// A blank speed-button sprite of the given size.
    /// </summary>
    static Sprite Speed(float width, float height)
    {
        return new Sprite().Set("rect", new Rect(0, 0, width, height));
    }
}
