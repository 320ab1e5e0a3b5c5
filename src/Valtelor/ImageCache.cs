/*
 * Keeps a map from trimmed URL to image asset, fetches assets that have no data through the API
 * handler, and clears older fetched images when a count or byte limit is exceeded. GetAsset finds
 * or creates an entry, queues its URL in cacheOrder and starts a fetch; the request callbacks set
 * the asset's final status and may write the image to disc. cacheOrder holds queued URLs in the
 * order they were added, and eviction takes the oldest first. Predefined assets registered through
 * AddDefinedAssets are not queued, and their pixels are subtracted from the size total.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;

namespace Valtelor
{
    [System.Serializable]
    public class ImageCache
    {
        public string cacheName = string.Empty;
        /// <summary>
        /// Kept equal to cachedAssets.Count after each add, removal or reset here, while CacheCount
        /// reads the dictionary directly.
        /// </summary>
        public int cacheCount = 0;
        /// <summary>
        /// Whole megabytes of fetched, non-predefined pixels, truncated toward zero.
        /// </summary>
        public int cacheSize = 0;
        public bool SaveAssetsToDisc = false;
        public Texture2D defaultImage;
        public List<ImageAsset> DefinedAssets = new List<ImageAsset>();
        private Dictionary<string, ImageAsset> cachedAssets = new Dictionary<string, ImageAsset>();
        /// <summary>
        /// URLs in the order they were queued; index 0 is the next to be evicted. An evicted URL
        /// leaves this list, but its asset stays in cachedAssets.
        /// </summary>
        private List<string> cacheOrder = new List<string>();
        /// <summary>
        /// COUNT compares the number of queued URLs with maxCacheCount; SIZE compares relative
        /// bytes with maxCacheSize taken as megabytes.
        /// </summary>
        public CacheDeleteType cacheDeleteType = CacheDeleteType.COUNT;
        public int maxCacheCount = 10;
        public float maxCacheSize = 10f;
        private string Directory
        {
            get
            {
                return string.Format("{1}", "ImageCaches", cacheName);
            }
        }
        public int CacheCount
        {
            get
            {
                return cachedAssets.Count;
            }
        }
        /// <summary>
        /// Builds a new object on every call, so a caller can set defaultImage on it without
        /// changing what other callers receive.
        /// </summary>
        public static ImageAsset InvalidAsset
        {
            get
            {
                ImageAsset asset = new ImageAsset(null);
                asset.assetStatus = AssetStatus.INVALID;
                return asset;
            }
        }
        public static ImageCache InvalidCache
        {
            get
            {
                ImageCache cache = new ImageCache();
                cache.cacheName = "INVALID";
                return cache;
            }
        }
        public ImageAsset GetAsset(string imageURL)
        {
            return GetAsset(imageURL, true);
        }
        public ImageAsset GetAsset(string imageURL, bool fetchIfUnfetched)
        {
            ImageAsset asset = null;
            if (String.IsNullOrEmpty(imageURL))
            {
                asset = InvalidAsset;
                asset.defaultImage = defaultImage;
                return asset;
            }
            // Trimming before every lookup makes a URL with trailing spaces and the same URL
            // without them share one key.
            imageURL = imageURL.Trim(); //who knows what we are going to get from the web
            
            if (!cachedAssets.ContainsKey(imageURL))
            {
                ImageAsset assetToAdd = null;
                
                // A URL that matches a predefined asset reuses that instance instead of creating a
                // new one.
                assetToAdd = DefinedAssets.Find(((obj) => { return obj.imageURL == imageURL; }));
                if (assetToAdd == null)
                {
                    assetToAdd = new ImageAsset(imageURL);
                }
                // AddAsset also queues the URL, and that can evict the oldest queued image before
                // this one is fetched.
                AddAsset(assetToAdd);
            }
            asset = cachedAssets[imageURL];
            if (fetchIfUnfetched && asset.assetStatus == AssetStatus.UNFETCHED)
            {
                // An evicted asset is still in cachedAssets but no longer in cacheOrder; queueing
                // it again puts it at the back of the eviction order. Predefined assets are not
                // queued here.
                if (!cacheOrder.Contains(imageURL) && !DefinedAssets.Contains(asset))
                {
                    CacheURL(asset);
                }
                // FetchAsset switches the status to IN_PROGRESS at once, so further calls made
                // before the response arrive do not send a second request.
                FetchAsset(asset);
            }
            asset.defaultImage = defaultImage;
            return asset;
        }
        /// <summary>
        /// Searches only DefinedAssets; it neither fetches nor reads or changes cachedAssets.
        /// </summary>
        public ImageAsset GetPredefinedAsset(string assetName)
        {
            ImageAsset asset = null;
            asset = DefinedAssets.Find(((obj) => { return obj.imageURL == assetName; }));
            if (asset == null)
            {
                asset = InvalidAsset;
                asset.defaultImage = defaultImage;
            }
            return asset;
        }
        public void AddDefinedAssets()
        {
            foreach (ImageAsset asset in DefinedAssets)
            {
                AddAsset(asset, false);
            }
        }
        private void AddAsset(ImageAsset asset)
        {
            AddAsset(asset, true);
        }
        /// <summary>
        /// Adding a URL that is already present replaces the stored asset; with cacheURL false the
        /// URL is not placed in the eviction queue.
        /// </summary>
        private void AddAsset(ImageAsset asset, bool cacheURL)
        {
            if (string.IsNullOrEmpty(asset.imageURL))
            {
                Debug.LogError("You cannot add an Asset with a URL that is null or empty!");
                return;
            }
            asset.defaultImage = defaultImage;
            cachedAssets[asset.imageURL] = asset;
            if (cacheURL)
            {
                CacheURL(asset);
            }
            cacheCount = cachedAssets.Count;
        }
        private void CacheURL(ImageAsset asset)
        {
            cacheOrder.Add(asset.imageURL);
            UpdateCache();
        }
        private void UpdateCache()
        {

            double cacheBytes = CalculateRelativeCacheSize();
            // Integer megabytes: 3,000,000 bytes / 1,048,576 is 2.86, stored as 2.
            cacheSize = (int)(cacheBytes / 1048576.0);
            switch (cacheDeleteType)
            {
                case CacheDeleteType.COUNT:
                    {
                        // With maxCacheCount 10, queueing an 11th URL resets the oldest one and
                        // leaves 10.
                        while (cacheOrder.Count > maxCacheCount)
                        {
                            ResetAsset();
                        }
                        break;
                    }
                case CacheDeleteType.SIZE:
                    {
                        // The float limit is cast before scaling, so 10.5 becomes 10 MB, or
                        // 10,485,760 bytes. The queue-count check ends the loop once nothing
                        // queued is left to reset, even if the size is still above the limit.
                        long cacheSizeInBytes = (long)maxCacheSize * 1024L * 1024L;
                        while (CalculateRelativeCacheSize() > cacheSizeInBytes && cacheOrder.Count != 0)
                        {
                            ResetAsset();
                        }
                        break;
                    }
            }

        }
        /// <summary>
        /// Walks cacheOrder from the end and empties it; every queued asset is marked UNFETCHED and
        /// cleared, and non-predefined ones are also removed from the map. Assets that were never
        /// queued are left as they are.
        /// </summary>
        public void ClearAll()
        {
            int cacheCount = cacheOrder.Count;
            while (--cacheCount >= 0)
            {
                string assetURL = cacheOrder[cacheCount];
                cacheOrder.RemoveAt(cacheCount);
                ImageAsset asset = null;
                if (cachedAssets.ContainsKey(assetURL))
                {
                    asset = cachedAssets[assetURL];
                }
                if (asset != null)
                {
                    asset.assetStatus = AssetStatus.UNFETCHED;
                    asset.ClearData();
                    if (!asset.predefined)
                    {
                        RemoveAsset(assetURL);
                    }
                }
            }
        }
        private void RemoveAsset(string assetURL)
        {
            cachedAssets.Remove(assetURL);
            cacheCount = cachedAssets.Count;
            double cacheBytes = CalculateRelativeCacheSize();
            cacheSize = (int)(cacheBytes / 1048576.0);
        }
        /// <summary>
        /// Evicts the oldest queued URL: the asset keeps its map entry but loses its image and goes
        /// back to UNFETCHED, so the next GetAsset call that allows fetching queues and downloads
        /// it again.
        /// </summary>
        private void ResetAsset()
        {
            string assetURL = cacheOrder[0];
            cacheOrder.RemoveAt(0);
            ImageAsset asset = null;
            if (cachedAssets.ContainsKey(assetURL))
            {
                asset = cachedAssets[assetURL];
            }
            if (asset != null)
            {
                asset.assetStatus = AssetStatus.UNFETCHED;
                asset.actualImage = null;
            }
        }

        /// <summary>
        /// Skips predefined assets and those whose dataURL is listed, and clears all others. The
        /// whole queue is emptied, including the URLs of skipped assets, so they drop out of the
        /// eviction order.
        /// </summary>
        public void ResetAllAssets(params string[] ignoreURLs)
        {
            List<string> ignoreURLList = new List<string>(ignoreURLs);
            foreach (KeyValuePair<string, ImageAsset> keyVal in cachedAssets)
            {
                if (DefinedAssets.Contains(keyVal.Value) || ignoreURLList.Contains(keyVal.Value.dataURL))
                {
                    continue;
                }
                keyVal.Value.assetStatus = AssetStatus.UNFETCHED;
                keyVal.Value.ClearData(true);
            }
            cacheOrder.Clear();
            cacheCount = cachedAssets.Count;
            double cacheBytes = CalculateRelativeCacheSize();
            cacheSize = (int)(cacheBytes / 1048576.0);
        }
        private long CalculateDefinedAssetsSize()
        {
            long cacheSize = 0;
            foreach (ImageAsset asset in DefinedAssets)
            {
                if (asset == null)
                {
                    continue;
                }
                if (asset.actualImage == null)
                {
                    continue;
                }
                int height = asset.actualImage.height;
                int width = asset.actualImage.width;
                // Counts 4 bytes per pixel whatever the texture format; a 512 by 256 image adds
                // 524,288.
                cacheSize += width * height * 4;
            }
            return cacheSize;
        }
        private long CalculateCacheSize()
        {
            long cacheSize = 0;
            foreach (KeyValuePair<string, ImageAsset> keyValue in cachedAssets)
            {
                ImageAsset asset = keyValue.Value;

                if (asset == null)
                {
                    continue;
                }
                if (asset.actualImage == null)
                {
                    continue;
                }
                
                int height = asset.actualImage.height;
                int width = asset.actualImage.width;
                cacheSize += width * height * 4;
            }
            return cacheSize;
        }
        /// <summary>
        /// Subtracts the pixels of predefined assets from the map total so that they do not count
        /// toward the SIZE limit.
        /// </summary>
        private long CalculateRelativeCacheSize()
        {
            return CalculateCacheSize() - CalculateDefinedAssetsSize();
        }
        private void FetchAsset(ImageAsset asset)
        {
            // Only UNFETCHED assets are requested; assets that are in progress, complete or failed
            // return here unchanged.
            if (asset.assetStatus != AssetStatus.UNFETCHED)
            {
                return;
            }
            string assetURL = asset.imageURL;
            bool localRequest = false;
            // Read once, so the completion handler writes into the same directory the disc check
            // used.
            string _directory = Directory;
            // A copy already on disc is loaded through a local file URL instead of the network,
            // and localRequest stops the completion handler from writing it back.
            if (ValtelorIO.AssetOnDisc(_directory, asset.imageURL, asset.fileExtension))
            {
                assetURL = ValtelorIO.CreateLocalFileURL(_directory, Path.GetFileNameWithoutExtension(asset.imageURL), asset.fileExtension);
                localRequest = true;
            }
            asset.assetStatus = AssetStatus.IN_PROGRESS;
            ExternalDataRequest request = new ExternalDataRequest(assetURL, localRequest);
            request.expectsImage = true;
            // The asset travels on the request, and each handler reads it back from there instead
            // of from this method.
            request.InternalData = asset;
            request.OnRequestError += ((obj) =>
            {
                obj.GetInternalData<ImageAsset>().assetStatus = AssetStatus.ERROR;
                Debug.Log("Error: " + obj.Response);
            });
            request.OnRequestFailed += ((obj) =>
            {
                obj.GetInternalData<ImageAsset>().assetStatus = AssetStatus.FAILED;
                Debug.Log("Failure: " + obj.Response);
            });
            request.OnRequestCompletion += ((obj) =>
            {
                ImageAsset internalAsset = obj.GetInternalData<ImageAsset>();

                // A request that completes without a texture is marked BAD_FORMAT instead of
                // COMPLETE.
                if (obj.ResponseTexture != null)
                {
                    internalAsset.SetDataFromRequest(obj);
                    internalAsset.assetStatus = AssetStatus.COMPLETE;
                    if (SaveAssetsToDisc && !((ExternalDataRequest)(object)obj).LocalRequest)
                    {
                        string dirPath = string.Format("{0}/{1}", MenuManager.Instance.PersistentDataPath, _directory);

						// The directory under the persistent data path is created before
						// SaveToDisc is given the same relative directory.
						if (!System.IO.Directory.Exists(dirPath))
						{
							System.IO.Directory.CreateDirectory(dirPath);
						}
                        internalAsset.SaveToDisc(_directory, internalAsset.fileExtension);
                    }

                    // Only the size figure is refreshed here; eviction runs only when CacheURL
                    // queues a URL, so a large download can leave the cache above maxCacheSize
                    // until the next one is queued.
                    double cacheBytes = CalculateRelativeCacheSize();
                    cacheSize = (int)(cacheBytes / 1048576.0);
                }
                else
                {
                    internalAsset.assetStatus = AssetStatus.BAD_FORMAT;
                }
            });
            request.OnRequestInvalid += ((obj) =>
            {
                //make popup for invalid request
                DialogManager.Instance.ShowAlert("Invalid request");
                obj.GetInternalData<ImageAsset>().assetStatus = AssetStatus.INVALID;
            });
            // The asset stays IN_PROGRESS until one of the handlers above sets its final status.
            APIHandler.Instance.MakeAPIRequest(request);
        }
    }
    
}
