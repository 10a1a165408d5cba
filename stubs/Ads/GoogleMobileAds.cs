// Stand-in for the Google Mobile Ads (AdMob) plugin behind AdMobManager: banner and interstitial record whether they are loaded and shown; no ads.
namespace GoogleMobileAds.Api
{
	public enum AdSize { Banner, SmartBanner }
	public enum AdPosition { Top, Bottom }

	public class AdRequest
	{
		public class Builder { public AdRequest Build() { return new AdRequest(); } }
	}

	public class BannerView
	{
		public bool loaded, shown;
		public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }
		public void LoadAd(AdRequest request) { loaded = shown = true; }
		public void Show() { shown = true; }
		public void Hide() { shown = false; }
		public void Destroy() { loaded = shown = false; }
	}

	public class InterstitialAd
	{
		public bool loaded;
		public int shows;
		public InterstitialAd(string adUnitId) { }
		public void LoadAd(AdRequest request) { loaded = true; }
		public bool IsLoaded() { return loaded; }
		public void Show() { if (loaded) { shows++; loaded = false; } }
	}
}
