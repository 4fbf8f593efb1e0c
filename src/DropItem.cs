/*
 * Reports a click on the item to Delegate, then destroys the item.
 */
using System;
using UnityEngine;

public class DropItem : MonoBehaviour
{
    [NonSerialized] 
    public IDropItemDelegate Delegate;

    private void OnMouseDown()
    {
        Debug.Log("Item! Clicked");
        Delegate.ItemCollected();
        Destroy(gameObject);
    }
}
