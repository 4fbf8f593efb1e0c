using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A UI button that is dragged out onto the field. The button's GameButton must be interactable
/// for the press to count.
/// </summary>
public class DragButton : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    /// <summary>
    /// The number passed to the delegate: tower button i has i + 1 (its tower type), the skill
    /// buttons 1 (lightning) and 2 (frost blast).
    /// </summary>
    [SerializeField] private int _number;

    [System.NonSerialized] public IDragButtonsDelegate Delegate;

    private bool _selected;

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!GetComponent<GameButton>().IsInteractable())
        {
            return;
        }

        _selected = true;
        Delegate.ButtonSelected(_number);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (_selected)
        {
            Delegate.DragMovedTo(Camera.main.ScreenToWorldPoint(eventData.position));
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (_selected)
        {
            _selected = false;
            Delegate.ButtonDeselected(_number);
        }
    }
}
