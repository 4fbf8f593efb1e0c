// Stands in for the mobile ad service (interstitial ads): it shows nothing and prints that an ad was shown.
using UnityEngine;

public class AdMobHelper : MonoBehaviour
{
    public void ShowInterstitial()
    {
        Debug.Log("AdMob: interstitial shown");
    }
}
