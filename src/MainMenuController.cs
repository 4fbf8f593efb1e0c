/*
 * Drives the main menu. On Start it restores normal time, disables the no-ads button if that
 * purchase is recorded, and opens level select if the static flag asks for it. The buttons switch
 * panels, report analytics, open store and social pages, share, and pass no-ads purchase and
 * restore to the purchaser. START shows an interstitial ad at most once per menu instance.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This script handles logic in the main menu.
/// </summary>
public class MainMenuController : MonoBehaviour
{
    /// <summary>
    /// Static, so another scene can set it before loading the menu. Start clears it so it applies
    /// only once.
    /// </summary>
    public static bool s_ShouldOpenLevelSelect = false;
    [SerializeField] private GameObject _mainMenuPanel;
    [SerializeField] private GameObject _selectLevelPanel;
    [SerializeField] private Purchaser _purchaser;
    [SerializeField] private GameObject _iOSPanel;
    [SerializeField] private Button _noAdButton;
    [SerializeField] private GameObject _vkButton;

    private bool _isAdShowed;

    void Start()
    {
        Time.timeScale = 1f;

        // Only a stored value of 1 counts as having bought no-ads.
        bool removedAd = GameData.GetData(DataKey.NoAd) == 1;
        if (removedAd)
        {
            NoAdPurchased();
        }

        if (s_ShouldOpenLevelSelect)
        {
            s_ShouldOpenLevelSelect = false;
            OpenSelectLevelMenu();
        }
    }

    void Update()
    {
        // Escape quits only while level select is hidden; this script does not handle Escape on
        // level select.
        if (!_selectLevelPanel.activeInHierarchy && Input.GetKeyDown(KeyCode.Escape))
        {
            // if we are on main menu quit application
            Application.Quit();
        }
    }

    /// <summary>
    /// This function is called when the "START" button is clicked.
    /// </summary>
    public void StartButton()
    {
        OpenSelectLevelMenu();

        var levelFinished = GameData.GetData(DataKey.LevelFinished);
        // No ad is shown until three levels are finished. For example, a finished count of 2 shows
        // none and 3 shows one, unless no-ads is bought or an ad was already shown.
        int minLevelForAdsToShow = 3;
        if (GameData.GetData(DataKey.NoAd) != 1 && !_isAdShowed && levelFinished >= minLevelForAdsToShow)
        {
            AdMobHelper adMobHelper = GameObject.Find("AdMobHelper").GetComponent<AdMobHelper>();
            if (adMobHelper != null)
            {
                adMobHelper.ShowInterstitial();
            }

            // Set even when no helper component is found, so START never tries again in this
            // instance.
            _isAdShowed = true;
        }
    }

    private void OpenSelectLevelMenu()
    {
        _mainMenuPanel.SetActive(false);
        _selectLevelPanel.SetActive(true);
    }

    public void ShareButton()
    {
        var levelFinished = GameData.GetData(DataKey.LevelFinished);
        AnalyticsHelper.ShareClicked(levelFinished);
        // Reports the finished level count, then shares a fixed title and a message with store
        // links for both platforms.
        PartaGames.Social.NativeShare.Share("Sky TD", "Sky TD. Android: https://play.google.com/store/apps/details?id=com.example.skytd and iOS: https://itunes.apple.com/app/idYOUR_APP_ID");
    }

    public void RateUsButton()
    {
        var levelFinished = GameData.GetData(DataKey.LevelFinished);
        AnalyticsHelper.RateUsClicked(levelFinished);
        Application.OpenURL(Constants.GetCurrentPlatformAppLink());
    }

    public void MiniTDLinkClicked()
    {
        Application.OpenURL(Constants.GetCurrentPlatformMiniTDLink());
    }

    public void NoAdsClicked()
    {
        _purchaser.BuyNonConsumable();
    }

    /// <summary>
    /// Same purchase as NoAdsClicked, for the iOS panel's button.
    /// </summary>
    public void iOSBuyNoAdsClicked()
    {
        _purchaser.BuyNonConsumable();
    }

    public void iOSRestoreNoAdsClicked()
    {
        _purchaser.RestorePurchases();
    }

    public void iOSBackClicked()
    {
        _iOSPanel.SetActive(false);
    }

    /// <summary>
    /// Hides the iOS panel and disables the no-ads button, so it cannot be bought again from this
    /// menu.
    /// </summary>
    public void NoAdPurchased()
    {
        iOSBackClicked();
        _noAdButton.interactable = false;
    }

    public void VKButtonClicked()
    {
        AnalyticsHelper.VKButtonClicked();
        Application.OpenURL("https://vk.com/examplestudio");
    }

    public void InstagramButtonClicked()
    {
        AnalyticsHelper.InstagramButtonClicked();
        Application.OpenURL("http://instagram.com/examplestudio");
    }
}
