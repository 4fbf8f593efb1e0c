using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A controller script attached to prefabs of level button.
/// It handles setting up the correct status and display of a level button.
/// </summary>
public class LevelButtonController : MonoBehaviour
{
    /// <summary>
    /// Every call to SetSelected, including the first one in Unlock or Lock, reads and writes this
    /// button's own Image. So the button needs an Image component as well as a Button.
    /// </summary>
    [SerializeField] private Color _fullStarColor;
    [SerializeField] private Text _numberText;
    [SerializeField] private Color _selectedColor;

    private Color _defaultColor;
    private bool _defaultColorSettedUp;
    /// <summary>
    /// Set up this button as an unlocked level. Including its level number and number of achieved stars.
    /// </summary>
    /// <param name="number">
    /// Level number.
    /// </param>
    /// <param name="starsCount">
    /// Number of stars.
    /// </param>
    public void Unlock(int number, int starsCount)
    {
        // This call runs first so that SetSelected records the background's default colour before
        // any selection colour is applied.
        SetSelected(false);
        GetComponent<Button>().interactable = true;
        SetNumber(number);

        _numberText.gameObject.SetActive(true);

        // The overlays are looked up by child name. If a child in the prefab is renamed, Find
        // returns null and this line throws.
        transform.Find("LockedByStars").gameObject.SetActive(false);
        transform.Find("LockedByProgress").gameObject.SetActive(false);
        transform.Find("LockedByDevelop").gameObject.SetActive(false);

        GameObject unlocked = transform.Find("Unlocked").gameObject;
        unlocked.SetActive(true);
        // The button has exactly three star icons, StarIcon1 to StarIcon3. Only stars up to
        // starsCount are recoloured and the rest are not touched. For example, starsCount 2
        // colours StarIcon1 and StarIcon2.
        for (int i = 1; i <= 3; i++)
        {
            Image star = unlocked.transform.Find("StarIcon" + i.ToString()).GetComponent<Image>();
            if (i <= starsCount)
            {
                star.color = _fullStarColor;
            }
        }
    }

    /// <summary>
    /// Set up this button as an locked level. Including its level number and number of stars required.
    /// </summary>
    /// <param name="number">
    /// Level number.
    /// </param>
    /// <param name="starsNeeded">
    /// Number of stars required.
    /// </param>
    public void Lock(int number, int starsNeeded, int reason)
    {
        SetSelected(false);
        GetComponent<Button>().interactable = false;
        SetNumber(number);

        transform.Find("Unlocked").gameObject.SetActive(false);

        // Reason 1 means locked by stars and shows the level number. Reason 2 means locked by
        // progress and hides the number. Any other value shows the develop overlay. starsNeeded is
        // used only for reason 1.
        if (reason == 1)
        {
            transform.Find("LockedByProgress").gameObject.SetActive(false);
            transform.Find("LockedByDevelop").gameObject.SetActive(false);
            var lockedByStars = transform.Find("LockedByStars").gameObject;
            lockedByStars.SetActive(true);
            lockedByStars.transform.Find("StarsNeededText").GetComponent<Text>().text = starsNeeded.ToString();

            _numberText.gameObject.SetActive(true);
        }
        else if (reason == 2)
        {
            transform.Find("LockedByStars").gameObject.SetActive(false);
            transform.Find("LockedByDevelop").gameObject.SetActive(false);
            var lockedByProgress = transform.Find("LockedByProgress").gameObject;
            lockedByProgress.SetActive(true);
            _numberText.gameObject.SetActive(false);
        }
        else
        {
            transform.Find("LockedByProgress").gameObject.SetActive(false);
            transform.Find("LockedByStars").gameObject.SetActive(false);
            var lockedByDevelop = transform.Find("LockedByDevelop").gameObject;
            lockedByDevelop.SetActive(true);
            _numberText.gameObject.SetActive(false);
        }
    }

    private void SetNumber(int number)
    {
        _numberText.text = number.ToString();
    }

    public void SetSelected(bool selected)
    {
        var background = GetComponent<Image>();
        // The default colour is captured once, from whatever colour the Image has on the first
        // call. Every later deselect restores that captured colour.
        if (!_defaultColorSettedUp)
        {
            _defaultColorSettedUp = true;
            _defaultColor = background.color;
        }

        if (selected)
        {
            background.color = _selectedColor;
        }
        else
        {
            background.color = _defaultColor;
        }
    }
}
