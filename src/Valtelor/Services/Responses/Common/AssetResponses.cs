using System.Collections.Generic;
using Valtelor.Services.Responses;
using Valtelor.Services.Responses.Games;

namespace Valtelor.Services.Responses.Common
{
	/// <summary>
	/// Answer of a media upload: the stored asset and its URLs.
	/// </summary>
	public class AssetResponse : ValtelorResponse
	{
		public long assetId;
		public string caption;
		public string fullURL;
		public string thumbnailURL;

		public string getCaption()
		{
			return caption;
		}

		public string getFullURL()
		{
			return fullURL;
		}

		public string getThumbnailURL()
		{
			return thumbnailURL;
		}
	}

	/// <summary>
	/// An image as an answer carries it; converts to and from the stored AssetData.
	/// </summary>
	public class AssetShortResponse
	{
		public long assetId;
		public string caption;
		public string coverURL;
		public string fullURL;
		public string thumbnailURL;

		public static explicit operator AssetData(AssetShortResponse asset)
		{
			if (asset == null) return null;
			return new AssetData { assetId = asset.assetId, caption = asset.caption, coverURL = asset.coverURL, fullURL = asset.fullURL, thumbnailURL = asset.thumbnailURL };
		}

		public static explicit operator AssetShortResponse(AssetData asset)
		{
			if (asset == null) return null;
			return new AssetShortResponse { assetId = asset.assetId, caption = asset.caption, coverURL = asset.coverURL, fullURL = asset.fullURL, thumbnailURL = asset.thumbnailURL };
		}
	}

	/// <summary>
	/// A media item of an achievement album; assetType is e.g. IMAGE, APPLICATION or TEXT.
	/// </summary>
	public class Asset
	{
		public long assetId;
		public string assetType;
		public string caption;
		public string fullURL;
		public string thumbnailURL;
		public string attachedAssetURL;

		public string getCaption()
		{
			return caption;
		}

		public string getAttachedAssetURL()
		{
			return attachedAssetURL;
		}
	}

	/// <summary>
	/// An achievement tier and how far the account got; its assets unlock when it is completed.
	/// </summary>
	public class AchievementProgressResponse
	{
		public long achievementTierId;
		public string title;
		public bool completed;
		public AssetShortResponse icon;
		public List<Asset> assets = new List<Asset>();
	}
}
