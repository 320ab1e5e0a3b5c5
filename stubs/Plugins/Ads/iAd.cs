// Stand-in for Prime31's iAd plugin: no banner is shown and no interstitial is ever loaded.
public static class AdBinding
{
	public static void createAdBanner(bool bannerOnBottom)
	{
	}

	public static void destroyAdBanner()
	{
	}

	public static void initializeInterstitial()
	{
	}

	public static bool isInterstitalLoaded()
	{
		return false;
	}

	public static void showInterstitial()
	{
	}
}
