/*
 * Routes image requests to named caches kept in a serialised list. Each public lookup resolves the
 * cache name through a dictionary that is filled from the list the first time that name is used,
 * then passes the call to the cache it found. OnEnable rebuilds the predefined entries of every
 * cache, and ResetAllAssets drops fetched data across caches, skipping any names passed in.
 */
using UnityEngine;
using System.Collections.Generic;
using Valtelor;

public class ImageCacheContainer : ScriptableObject
{
    public List<ImageCache> caches = new List<ImageCache>();
    /// <summary>
    /// Name-to-cache index filled on demand; a name that matches no cache is never stored, so every
    /// later request for it searches the list again and logs the error again.
    /// </summary>
    private Dictionary<string, ImageCache> cacheMap = new Dictionary<string, ImageCache>();

    public ImageAsset GetAsset(string cacheName, string imageURL)
    {
        return GetAsset(cacheName, imageURL, true);
    }
    public ImageAsset GetAsset(string cacheName, string imageURL, bool fetchIfUnfetched)
    {
        ImageCache cache = null;

        if (!cacheMap.ContainsKey(cacheName))
        {

            // If the list holds two caches with the same name, the first match is the one stored
            // and used from then on.
            cache = caches.Find(((obj) => { return obj.cacheName == cacheName; }));
            if (cache == null)
            {
                Debug.LogError(string.Format("Cache: {0} does not exist!", cacheName));
                return ImageCache.InvalidAsset;
            }
            cacheMap[cacheName] = cache;
        }
        
        cache = cacheMap[cacheName];

        return cache.GetAsset(imageURL, fetchIfUnfetched);
    }

    public ImageCache getCache(string cacheName)
    {
        ImageCache cache = null;

        if (!cacheMap.ContainsKey(cacheName))
        {

            cache = caches.Find(((obj) => { return obj.cacheName == cacheName; }));
            if (cache == null)
            {
                Debug.LogError(string.Format("Cache: {0} does not exist!", cacheName));
                return ImageCache.InvalidCache;
            }
            cacheMap[cacheName] = cache;
        }

        cache = cacheMap[cacheName];
        return cache;
    }
    public ImageAsset GetPredefinedAsset(string cacheName, string assetName)
    {
        ImageCache cache = null;

        if (!cacheMap.ContainsKey(cacheName))
        {

            cache = caches.Find(((obj) => { return obj.cacheName == cacheName; }));
            if (cache == null)
            {
                Debug.LogError(string.Format("Cache: {0} does not exist!", cacheName));
                return ImageCache.InvalidAsset;
            }
            cacheMap[cacheName] = cache;
        }

        cache = cacheMap[cacheName];

        return cache.GetPredefinedAsset(assetName);
    }
    /// <summary>
    /// Zeroes each cache's count and registers its defined assets with queueing turned off, so they
    /// are not placed in that cache's eviction order.
    /// </summary>
    void OnEnable()
    {
        foreach (ImageCache cache in caches)
        {
            cache.cacheCount = 0;
            cache.AddDefinedAssets();
        }
    }
    /// <summary>
    /// Caches whose names appear in ignoreCache keep their data; with no arguments every cache in
    /// the list is reset.
    /// </summary>
    public void ResetAllAssets(params string[] ignoreCache)
    {
        foreach (ImageCache cache in caches)
        {
            if(System.Array.IndexOf(ignoreCache, cache.cacheName) >= 0)
            {
                continue;
            }
            cache.ResetAllAssets();
        }
    }
}
