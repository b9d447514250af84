/// <summary>
/// Contract for an ad backend: a banner, an entry ad and interstitials that are loaded before
/// showing, plus checks on load state and visibility.
/// </summary>
public interface AdsProvider {
    void ShowBanner();
    void HideBanner();

    void LoadEntryAd();
    void CancelEntryAd();
    void ShowEntryAd();

    void LoadInterstitialAd();
    void ShowInterstitialAd();
    void ShowAlternativeInterstitialAd();

    bool IsEntryAdLoaded();
    bool IsInterstitialAdLoaded();

    bool IsAdVisible();
    void CloseVisibleAds();
}
