// Stand-in for the project's AdMob interstitial plugin: no ads here; it logs.
using MoreMountains.CorgiEngine;
using UnityEngine;

public class AdMobInterstitial : PersistentSingleton<AdMobInterstitial>
{
    public int failCount;

    public void ShowInterstitialAd(bool force)
    {
        Debug.Log("AdMob: interstitial ad requested (force: " + force + ", failCount: " + failCount + ")");
    }
}
