// Stand-in for the AdMob ads script: the scene holds it and the scripts ask it for interstitials.
// It logs the request and shows no ad.
using UnityEngine;

public class AdMobScript : MonoBehaviour
{
    public void RequestInterstitial()
    {
        Debug.Log("AdMob: interstitial requested (no ad shown)");
    }
}
