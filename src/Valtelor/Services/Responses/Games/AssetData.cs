using System;

namespace Valtelor.Services.Responses.Games
{
	/// <summary>
	/// An image kept with a saved game or level.
	/// </summary>
	[Serializable]
	public class AssetData
	{
		public long assetId;
		public string caption;
		public string coverURL;
		public string fullURL;
		public string thumbnailURL;
	}
}
