// Stands in for the app store's in-app billing: nothing can be bought or restored, so every purchase
// request goes unpaid. Only a test may grant the purchase, by calling PurchaseSucceeded itself.
using UnityEngine;

public class Purchaser : MonoBehaviour
{
    public void BuyNonConsumable()
    {
        Debug.Log("Purchaser: nothing bought");
    }

    public void RestorePurchases()
    {
        Debug.Log("Purchaser: nothing restored");
    }

    /// <summary>
    /// What the store's success callback would do: store the no-ads flag and tell the menu. Nothing
    /// in the game calls it.
    /// </summary>
    public void PurchaseSucceeded()
    {
        GameData.SetData(DataKey.NoAd, 1);
        MainMenuController menu = FindObjectOfType<MainMenuController>();
        if (menu != null)
        {
            menu.NoAdPurchased();
        }
    }
}
