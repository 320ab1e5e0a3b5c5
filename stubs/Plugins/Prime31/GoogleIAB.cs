// Stand-in for Prime31's Google in-app billing plugin: there is no store, so an inventory query answers nothing.
public static class GoogleIAB
{
	public static void queryInventory(string[] skus)
	{
	}
}
