using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The panel of the selected tower: sell price, stats and the upgrade button. In world space its
/// content is moved below, above or beside the tower so it stays on screen.
/// </summary>
public class SelectedTowerPanel : MonoBehaviour
{
    public bool InWorldSpace = true;

    [SerializeField] private Text _sellPriceText;
    [SerializeField] private Text _damageText;
    [SerializeField] private Text _delayText;
    [SerializeField] private Text _slowText;
    /// <summary>
    /// Shows the upgrade price in its own "Enabled/PriceText" child.
    /// </summary>
    [SerializeField] private GameButton _upgradeButton;
    [SerializeField] private Image _sellButtonImage;

    [SerializeField] private Transform _content;
    [SerializeField] private Vector3 _bottomViewPosition = new Vector3(0, -1.5f, 0);
    [SerializeField] private Vector3 _topViewPosition = new Vector3(0, 1.5f, 0);
    [SerializeField] private Vector3 _defaultViewPosition = new Vector3(1.5f, 0, 0);

    public void SetSellPrice(int price)
    {
        _sellPriceText.text = price.ToString();
    }

    public void SetTowerParameters(float damage, float delay, float slowRatio)
    {
        _damageText.text = damage.ToString();
        _delayText.text = delay.ToString();
        // 0.45 is shown as 45%.
        _slowText.text = (int)Mathf.Round(slowRatio * 100) + "%";
    }

    public void SetUpgradePrice(int price)
    {
        _upgradeButton.SetEnabled(true);
        _upgradeButton.SetPrice(price);
    }

    public void SetUpgradeEnabled(bool enabled)
    {
        _upgradeButton.SetInteractable(enabled);
    }

    public void SetUpgradeLocked()
    {
        _upgradeButton.SetEnabled(false);
    }

    public void HighlightSellButton(Color color)
    {
        _sellButtonImage.color = color;
    }

    public void SetBottomView()
    {
        _content.localPosition = _bottomViewPosition;
    }

    public void SetTopView()
    {
        _content.localPosition = _topViewPosition;
    }

    public void SetDefaultView()
    {
        _content.localPosition = _defaultViewPosition;
    }
}
