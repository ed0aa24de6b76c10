// Stand-in for the ad service (MobileAds): it shows nothing and keeps what it was asked.
public class MobileAds
{
    public static readonly MobileAds instance = new MobileAds();

    public bool bannerShown;
    public int interstitials;

    public void ShowBanner() => bannerShown = true;

    public void HideBanner() => bannerShown = false;

    public void ShowInterstitial() => interstitials++;
}
