using UnityEngine;
using GoogleMobileAds.Api;

/// <summary>
/// The bottom banner of the prematch screen and the interstitial shown after matches. An
/// interstitial is always loaded ahead so it can be shown at once.
/// </summary>
public class AdMobManager : MonoBehaviour
{
	public static AdMobManager instance;

	public string bannerUnitId;
	public string interstitialUnitId;

	private BannerView banner;
	private InterstitialAd interstitial;

	void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		RequestInterstitial();
	}

	public void ShowBanner()
	{
		if (banner == null)
		{
			banner = new BannerView(bannerUnitId, AdSize.SmartBanner, AdPosition.Bottom);
			banner.LoadAd(new AdRequest.Builder().Build());
		}
		banner.Show();
	}

	public void HideBanner()
	{
		if (banner != null)
		{
			banner.Hide();
		}
	}

	public void ShowIntersitial()
	{
		if (interstitial.IsLoaded())
		{
			interstitial.Show();
		}
		RequestInterstitial();
	}

	private void RequestInterstitial()
	{
		interstitial = new InterstitialAd(interstitialUnitId);
		interstitial.LoadAd(new AdRequest.Builder().Build());
	}
}
