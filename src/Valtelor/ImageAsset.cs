using System.IO;
using UnityEngine;

namespace Valtelor
{
	/// <summary>
	/// An image of an ImageCache, keyed by its URL: the downloaded texture, or the cache's default image
	/// until the download is COMPLETE.
	/// </summary>
	[System.Serializable]
	public class ImageAsset : ValtelorAsset
	{
		public ImageAsset(string url) : base(url)
		{
			fileExtension = string.IsNullOrEmpty(url) || !Path.HasExtension(url) ? "png" : Path.GetExtension(url).TrimStart('.');
		}

		public string imageURL
		{
			get { return dataURL; }
			set { dataURL = value; }
		}

		public Texture2D actualImage
		{
			get { return actualData as Texture2D; }
			set { actualData = value; }
		}

		public Texture2D defaultImage
		{
			get { return defaultData as Texture2D; }
			set { defaultData = value; }
		}

		public Texture2D GetImage()
		{
			return GetData() as Texture2D;
		}

		/// <summary>
		/// Drops the images; with destroyImage the downloaded texture is destroyed as well.
		/// </summary>
		public void ClearData(bool destroyImage)
		{
			if (destroyImage && actualImage != null)
			{
				Object.Destroy(actualImage);
			}
			ClearData();
		}

		public override byte[] ConvertDataToByteArray(object data)
		{
			return ((Texture2D)data).EncodeToPNG();
		}

		public override void SetDataFromRequest(APIRequest request)
		{
			actualData = request.ResponseTexture;
		}
	}
}
