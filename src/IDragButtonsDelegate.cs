/*
 * Callback contract reporting drag position as a Vector2 and selection changes of numbered
 * buttons.
 */
using UnityEngine;

public interface IDragButtonsDelegate
{
    void DragMovedTo(Vector2 position);
    void ButtonSelected(int number);
    void ButtonDeselected(int number);
}
