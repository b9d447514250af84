// Stand-in for the AdMob (Google Mobile Ads) Android plugin behind the game's AdsProvider: there is
// no ad network here, so every request is printed and no ad ever loads or shows.
using UnityEngine;

public class AdMobAndroid : AdsProvider
{
    private static void Print(string what) { Debug.Log("AdMob: " + what); }

    public void ShowBanner() { Print("request banner"); }
    public void HideBanner() { Print("hide banner"); }

    public void LoadEntryAd() { Print("request entry"); }
    public void CancelEntryAd() { Print("cancel entry"); }
    public void ShowEntryAd() { Print("show entry: no ad loaded"); }

    public void LoadInterstitialAd() { Print("request interstitial"); }
    public void ShowInterstitialAd() { Print("show interstitial: no ad loaded"); }
    public void ShowAlternativeInterstitialAd() { Print("show alternative interstitial: no ad loaded"); }

    public bool IsEntryAdLoaded() { return false; }
    public bool IsInterstitialAdLoaded() { return false; }

    public bool IsAdVisible() { return false; }
    public void CloseVisibleAds() { }
}
