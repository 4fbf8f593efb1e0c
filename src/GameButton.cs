/*
 * Switches a button between its Enabled and Disabled child objects, tints the listed images to
 * show whether it is interactable, and writes a price into the Enabled child's PriceText.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameButton : MonoBehaviour
{
    [SerializeField] private Color _defaultColor;
    [SerializeField] private Color _noninteractingColor;    
    [SerializeField] private Image[] _imagesToChangeColor;
    private bool _interactable = true;

    public void SetEnabled(bool enabled)
    {
        transform.Find("Enabled").gameObject.SetActive(enabled);
        transform.Find("Disabled").gameObject.SetActive(!enabled);
        if (!enabled)
        {
            // Disabling also marks the button non-interactable, but enabling does not restore it,
            // so callers must call SetInteractable(true) themselves.
            SetInteractable(false);
        }
    }

    public void SetInteractable(bool interactable)
    {
        _interactable = interactable;
        foreach (Image image in _imagesToChangeColor)
        {
            if (_interactable)
            {
                image.color = _defaultColor;
            }
            else
            {
                image.color = _noninteractingColor;
            }
        }
    }

    public void SetPrice(int price)
    {
        // A price of 0 is shown as Max instead of a number.
        bool isMax = price == 0;
        string text = isMax ? "Max" : price.ToString();
        Transform enabledTransform = transform.Find("Enabled");
        enabledTransform.Find("PriceText").gameObject.GetComponent<Text>().text = text;
    }

    public bool IsInteractable()
    {
        return _interactable;
    }
}
