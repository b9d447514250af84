using UnityEngine;

public class Ads : MonoBehaviour 
{
	public static Ads ads { get; private set; }
	public bool areAdsDisabled;

	private AdsProvider adsProvider;
	
	public bool isEntryAdDone {get; private set;}
	
	public void Awake()
	{
		isEntryAdDone = false;
		ads = this;
	}

	public void Start()
	{
		LoadAdsBalancer();
		if (2 < Controller.c.GetGameStats().RunCount)
			LoadEntryAd();
	}
	
	private void LoadAdsBalancer()
	{
		if (adsProvider == null)
		{
            if (areAdsDisabled)
            {
                adsProvider = new DummyAdsProvider();
            }
            else
            {
#if UNITY_ANDROID && !UNITY_EDITOR
				adsProvider = new AdsBalancerAndroid(gameObject);
#else
				adsProvider = new DummyAdsProvider();
#endif
            }
		}
	}

	public void ShowBanner()
	{
		adsProvider.ShowBanner();
	}

	public void HideBanner()
	{
		if (adsProvider != null)
			adsProvider.HideBanner();
	}

	public void LoadEntryAd()
	{
		LoadAdsBalancer();
		adsProvider.LoadEntryAd();
	}

	public void LoadAd()
	{
		adsProvider.LoadInterstitialAd();
	}

	public void ShowEntryAd()
	{
		if (adsProvider != null && adsProvider.IsEntryAdLoaded())
		{
			adsProvider.ShowEntryAd();
			LoadAd();
			isEntryAdDone = true;
		}
	}

	public void CancelEntryAd()
	{
		adsProvider.CancelEntryAd();
		isEntryAdDone = true;
		LoadAd();
	}

	public void ShowAd()
	{
		if (adsProvider.IsInterstitialAdLoaded())
		{
			adsProvider.ShowInterstitialAd();
		}
		else
		{
			adsProvider.ShowAlternativeInterstitialAd();
		}
		LoadAd();
	}

	private bool IsAdLoaded()
	{
		return adsProvider.IsInterstitialAdLoaded();
	}

	public bool IsAdVisible()
	{
		return adsProvider.IsAdVisible();
	}

	public void CloseVisibleAds()
	{
		adsProvider.CloseVisibleAds();
	}
}
