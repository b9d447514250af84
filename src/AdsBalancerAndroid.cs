/*
 * Forwards each ad request to one of three provider slots: entry, interstitial or banner. The
 * constructor points all three slots at a single AdMobAndroid instance, so every forwarded call
 * reaches that one object. The GameObject passed to the constructor is not used here.
 */
using UnityEngine;

public class AdsBalancerAndroid : AdsProvider
{
	private const string NOT_FIRST_TIME = "notFirstTime";

	public AdsBalancerAndroid (GameObject gameObject)
	{
        admob = new AdMobAndroid();
		currEntryAdProvider = admob;
		currInterstitialAdProvider = admob;
		// The banner slot copies the entry slot rather than naming admob directly, so it follows
		// whatever the entry slot holds at this point.
		currentBannerAdProvider = currEntryAdProvider;
	}

	private float admobEntryProb = 1f;
	private float admobIntProb = 1f;
	private float admobBannerProb = 1f;

    AdsProvider admob;

	AdsProvider currEntryAdProvider = null, currInterstitialAdProvider = null;
	AdsProvider currentBannerAdProvider = null;

	void AdsProvider.ShowBanner()
	{
		currentBannerAdProvider.ShowBanner();
	}
	
	void AdsProvider.HideBanner()
	{
		currentBannerAdProvider.HideBanner();
	}
	
	void AdsProvider.LoadEntryAd()
	{
		currEntryAdProvider.LoadEntryAd();
	}
	
	void AdsProvider.CancelEntryAd()
	{
		currEntryAdProvider.CancelEntryAd();
	}
	
	void AdsProvider.ShowEntryAd()
	{
		currEntryAdProvider.ShowEntryAd();
	}
	
	void AdsProvider.LoadInterstitialAd()
	{
		currInterstitialAdProvider.LoadInterstitialAd();
	}
	
	void AdsProvider.ShowInterstitialAd()
	{
		currInterstitialAdProvider.ShowInterstitialAd();
	}

	bool AdsProvider.IsAdVisible()
	{
		// The || short-circuits, so the interstitial slot is asked only when the entry slot
		// reports no visible ad.
		return currEntryAdProvider.IsAdVisible() || currInterstitialAdProvider.IsAdVisible();
	}
	
	bool AdsProvider.IsEntryAdLoaded()
	{
		return currEntryAdProvider.IsEntryAdLoaded();
	}

	bool AdsProvider.IsInterstitialAdLoaded()
	{
        return currInterstitialAdProvider.IsInterstitialAdLoaded();
	}

	void AdsProvider.CloseVisibleAds()
	{
	}


	public void ShowAlternativeInterstitialAd()
	{
	}
}
