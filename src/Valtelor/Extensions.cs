namespace Valtelor
{
	/// <summary>
	/// Target of the Extensions alias in AdsFindRequest; holds nothing.
	/// </summary>
	public static class Extensions
	{
	}
}
