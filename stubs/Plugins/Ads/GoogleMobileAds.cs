// Stand-in for the Google Mobile Ads SDK's banner position (the only AdMob type src names).
namespace GoogleMobileAds.Api
{
	public enum AdPosition
	{
	}
}
