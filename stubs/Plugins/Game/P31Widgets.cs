// Stand-in for the P31.Widgets page model used by tutorials: pages of text items with an optional image.
using System.Collections.Generic;
using UnityEngine;
using Valtelor.Services.Responses.Games;

namespace P31.Widgets
{
	public class Page
	{
		public string title;
		public List<PageItem> messages = new List<PageItem>();
	}

	public class PageItem
	{
		public enum ImageLocation
		{
			TEXT_ONLY,
			IMAGE_ONLY,
			IMAGE_ABOVE,
			IMAGE_BELOW,
			IMAGE_LEFT,
			IMAGE_RIGHT
		}

		public string Text;
		public ImageLocation imagePosition;
		/// <summary>Resources path of the image; when empty, the image is fetched from imageData.</summary>
		public string imagePath;
		public AssetData imageData;
		public Texture2D image;
		public ARRect imageRect = new ARRect();
	}
}
