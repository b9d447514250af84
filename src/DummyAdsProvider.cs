/*
 * Stands in as an ad provider that shows nothing. Each method only logs its action when isVerbose
 * is true, and every loaded or visible query returns false.
 */
using UnityEngine;

public class DummyAdsProvider : AdsProvider {
    private bool isVerbose;

    public void CancelEntryAd()
    {
        if (isVerbose) 
            Debug.Log("Cancel Entry Ad");
    }

	public void CloseVisibleAds()
    {
        if (isVerbose) 
            Debug.Log("Close Visible Ad");
	}

	public void HideBanner()
    {
        if (isVerbose)
            Debug.Log("Hide Banner");
	}

	public bool IsAdVisible()
    {
        if (isVerbose) 
            Debug.Log("Is Ad Visible");
        // Reports that no ad is visible.
        return false;
	}

    public bool IsEntryAdLoaded()
    {
        if (isVerbose)
            Debug.Log("Is Entry Ad Loaded");
        // Because this is false, Ads.ShowEntryAd skips showing and never sets isEntryAdDone.
        return false;
    }

    public bool IsInterstitialAdLoaded()
    {
        if (isVerbose)
            Debug.Log("Is Interstitial Ad Loaded");
        // Because this is false, Ads.ShowAd always takes the alternative interstitial path.
        return false;
    }

	public void LoadEntryAd()
    {
        if (isVerbose) 
            Debug.Log("Load Entry Ad");
	}

	public void LoadInterstitialAd()
    {
        if (isVerbose) 
            Debug.Log("Cancel Interstitial Ad");
	}

	public void ShowAlternativeInterstitialAd()
    {
        if (isVerbose) 
            Debug.Log("Show Alternative Interstitial Ad");
	}

	public void ShowBanner()
    {
        if (isVerbose) 
            Debug.Log("Show Banner");
	}

	public void ShowEntryAd()
    {
        if (isVerbose) 
            Debug.Log("Show Entry Ad");
	}

	public void ShowInterstitialAd()
    {
        if (isVerbose) 
            Debug.Log("Show Interstitial Ad");
	}
}
