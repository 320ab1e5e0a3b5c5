/*
 * Base type for downloadable assets: it holds the source URL, a status, a default value and a
 * fetched value, and writes the fetched value to storage. GetData returns the fetched value only
 * once the status is COMPLETE and the default otherwise. Subclasses fill the data from a request
 * and turn it into bytes that Cache and SaveToDisc pass to ValtelorIO.
 */
using UnityEngine;
using System.IO;
using Valtelor;

namespace Valtelor
{
    [System.Serializable]
    public abstract class ValtelorAsset
    {
        /// <summary>
        /// Source address; the file name in it, without its extension, becomes the name of the
        /// stored file.
        /// </summary>
        public string dataURL = string.Empty;
        public AssetStatus assetStatus;
        protected object defaultData;
        protected object actualData;//cached data
        public string fileExtension = string.Empty;
        /// <summary>
        /// ImageCache.ClearAll keeps predefined assets in its map instead of removing them.
        /// </summary>
        public bool predefined = false;

        public ValtelorAsset()
        {

        }
        public ValtelorAsset(string url)
        {
            dataURL = url;
        }
        /// <summary>
        /// Starts false and changes only when Cache or SaveToDisc gets past its guards.
        /// </summary>
        public bool SavedToDisc
        {
            get; set;
        }
        public virtual object GetData()
        {
            // The status, not whether actualData is null, picks the value, so an asset that is
            // COMPLETE but has had its data cleared returns null.
            if (assetStatus == Valtelor.AssetStatus.COMPLETE)
            {
                return actualData;
            }
            return defaultData;
        }
        /// <summary>
        /// Leaves assetStatus unchanged; callers such as ImageCache set it to UNFETCHED themselves.
        /// </summary>
        public virtual void ClearData()
        {
            defaultData = null;
            actualData = null;
        }
        /// <summary>
        /// This shorter overload overwrites an existing file by default.
        /// </summary>
        public bool SaveToDisc(string relativePath, string fileExtension)
        {
            return SaveToDisc(relativePath, fileExtension, true);
        }

    	/// <summary>
    	/// Returns false and changes nothing when there is no data or no URL. Otherwise SavedToDisc
    	/// takes the result of the ValtelorIO call.
    	/// </summary>
    	public bool Cache(string relativePath, string fileExtension, bool overrideIfExists)
    	{
    		if(actualData == null)
    		{
    			return false;
    		}
    		if(string.IsNullOrEmpty(dataURL))
    		{
    			return false;
    		}
    		// For a URL ending in photo.png the name is photo; the extension is passed to
    		// ValtelorIO as a separate argument.
    		string fileName = string.Format("{0}",Path.GetFileNameWithoutExtension(dataURL), fileExtension);
    		byte[] dataBytes = ConvertDataToByteArray(actualData);
    		Debug.Log(string.Format("Caching asset to memory: {0}",fileName));
    		SavedToDisc = ValtelorIO.CacheAssetToMemory(dataBytes, relativePath, fileName, fileExtension, overrideIfExists);
    		Debug.Log(string.Format("Done caching asset to memory: {0}",fileName));
    		return SavedToDisc;
    	}

        /// <summary>
        /// Same guards as Cache. This variant goes through ValtelorIO.SaveAssetToDisc, and
        /// SavedToDisc holds its result.
        /// </summary>
        public bool SaveToDisc(string relativePath, string fileExtension, bool overrideIfExists)
        {
            if (actualData == null)
            {
                return false;
            }
            if (string.IsNullOrEmpty(dataURL))
            {
                return false;
            }
            string fileName = string.Format("{0}",Path.GetFileNameWithoutExtension(dataURL), fileExtension);
            byte[] dataBytes = ConvertDataToByteArray(actualData);
    		Debug.Log(string.Format("Writing asset to disc: {0}",fileName));
            SavedToDisc = ValtelorIO.SaveAssetToDisc(dataBytes, relativePath, fileName, fileExtension, overrideIfExists);
    		Debug.Log(string.Format("Done writing asset to disc: {0}",fileName));
            return SavedToDisc;
        }
        /// <summary>
        /// Subclasses serialise actualData into the bytes that Cache and SaveToDisc hand to
        /// ValtelorIO.
        /// </summary>
        public abstract byte[] ConvertDataToByteArray(object data);
    	public abstract void SetDataFromRequest(APIRequest request);
    }
}
