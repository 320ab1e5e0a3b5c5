using System.Collections.Generic;
using UnityEngine;

namespace Valtelor.Services.Responses.Common
{
	/// <summary>
	/// Holds the achievements UpdaterService fetched last and maps their album assets: every asset of every
	/// achievement, in order, has an album index, and the asset is unlocked when its achievement is completed.
	/// </summary>
	public class AchievementMapper : MonoBehaviour
	{
		private List<AchievementProgressResponse> achievements = new List<AchievementProgressResponse>();
		private List<Asset> album = new List<Asset>();
		private List<AchievementProgressResponse> albumOwners = new List<AchievementProgressResponse>();

		public void SetAchievements(List<AchievementProgressResponse> list)
		{
			achievements = list;
			album.Clear();
			albumOwners.Clear();
			foreach (AchievementProgressResponse achievement in list)
			{
				if (achievement.assets == null) continue;
				foreach (Asset asset in achievement.assets)
				{
					album.Add(asset);
					albumOwners.Add(achievement);
				}
			}
		}

		public List<AchievementProgressResponse> GetAchievementsList()
		{
			return achievements;
		}

		public List<Asset> GetAssetList(string[] types)
		{
			List<string> wanted = new List<string>(types);
			return album.FindAll((asset) => wanted.Contains(asset.assetType));
		}

		public int GetIndexOfAsset(Asset asset)
		{
			return album.IndexOf(asset);
		}

		public bool ContainsAlbumIndex(int index)
		{
			return index >= 0 && index < album.Count;
		}

		public bool IsContentUnlocked(int index)
		{
			return ContainsAlbumIndex(index) && albumOwners[index].completed;
		}
	}
}
