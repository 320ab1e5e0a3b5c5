/*
 * Swaps textures on configured materials for images fetched per key from the configuration
 * manager, falling back to bundled resources. SyncCoroutine first waits for the manager's
 * master-configuration-loaded event. It then requests one image per MaterialConfig and polls the
 * shared _contentReady flags each frame. Once every key has been applied, it fires the callback.
 * FetchCallback and CreateMaterial set those flags, so Sync finishes only after every key has had
 * a callback.
 */
using UnityEngine;
using Valtelor;
using System;
using System.Collections;
using System.Collections.Generic;

public class FFMaterialUpdater : MonoBehaviour
{
    public MaterialConfig[] _materials;

    private bool configIsLoaded = false;
    Dictionary<string,bool> _contentReady;
    public IEnumerator SyncCoroutine(Action callback) {
        configIsLoaded = false;
        // Removing before adding keeps one subscription when SyncCoroutine runs again; subscribing
        // before Init catches the event even if Init raises it at once.
        SingletonScript<ValtelorConfigurationManager>.Instance.onMasterConfigurationLoaded -= HandleOnMasterConfigurationLoaded;
        SingletonScript<ValtelorConfigurationManager>.Instance.onMasterConfigurationLoaded += HandleOnMasterConfigurationLoaded;
        _contentReady = new Dictionary<string, bool>();
        SingletonScript<ValtelorConfigurationManager>.Instance.Init();
        yield return StartCoroutine(WaitForConfigurationsToBeSet(callback));
        
    }


    /// <summary>
    /// Polls once per frame until HandleOnMasterConfigurationLoaded sets configIsLoaded.
    /// </summary>
    private IEnumerator WaitForConfigurationsToBeSet (Action callback) {
        while (!configIsLoaded){
            yield return new WaitForEndOfFrame();
        }
        yield return StartCoroutine(Sync(callback));
    }

    IEnumerator Sync(Action callback)
    {
        string requestKey = null;
        foreach (var config in _materials)
        {
            requestKey = config.key;
            // The flag is set to false before the request, so a callback that arrives straight
            // away still leaves the key true.
            _contentReady[requestKey] = false;
            SingletonScript<ValtelorConfigurationManager>.Instance.FetchImageForKey(requestKey, FetchCallback);
        }

        // With no materials the dictionary is empty, so the check passes, one frame is yielded and
        // the callback fires.
        var allValid = false;
        while (!allValid)
        {
            allValid = true;
            foreach(KeyValuePair<string,bool> kPair in _contentReady)
                allValid &= kPair.Value;

            yield return new WaitForEndOfFrame();
        }

        callback.SafeFire();
    }

    private void FetchCallback(TextureFetchResponse response)
    {
        // Finds the first config whose key matches the response identifier; -1 means no config is
        // registered for that key.
        var index = -1;
        for (var i = 0; i < _materials.Length; i++)
        {
            if (response.Identifier.Equals(_materials[i].key))
            {
                index = i;
                break;
            }
        }

        if (index != -1)
        {
            if (response.ResourceIsValid())
            {
                CreateMaterial(ref _materials[index].material, response.Resource, response.Identifier);
            }
            else
            {
                Debug.LogException(response.Exception);
                // On a failed fetch the bundled texture at localResourceLocation is used instead.
                // If that load yields no Texture2D, mainTexture becomes null but the key is still
                // marked ready.
                CreateMaterial(ref _materials[index].material,  _materials[index].localResourceLocation, _materials[index].key);
            }
        }
        else
        {
            Debug.LogError("No material registered with key: " + response.Identifier);
        }
    }
    private void CreateMaterial(ref Material toUpdate, Texture2D texture, string key)
    {
        // A new Material is built from the old shader and replaces the array slot through ref, so
        // the original material object is not modified.
        toUpdate = new Material(toUpdate.shader);
        toUpdate.mainTexture = texture;
        _contentReady[key] = true;
    }

    private void CreateMaterial(ref Material toUpdate,string resourceLocation, string key)
    {
        CreateMaterial(ref toUpdate, Resources.Load(resourceLocation) as Texture2D,key);
    }

    [Serializable]
    public class MaterialConfig
    {
        public string key;
        public string localResourceLocation;
        public global::UnityEngine.Material material;
    }

    //Short function to add materials to the array on runtime
    internal void addMaterialsConfigs(MaterialConfig[] materials)
    {
        if (_materials.IsNull())
        {
            _materials = new MaterialConfig[0];
        }

        int first_length = _materials.Length;
        int second_length = materials.Length;

        // Appends rather than replaces. For example, 2 existing plus 3 new configs give a 5-slot
        // array with the new configs at indices 2 to 4.
        MaterialConfig[] tempArray = new MaterialConfig[first_length + second_length];

        Array.Copy(_materials, tempArray, first_length);
        Array.Copy(materials, 0, tempArray, first_length, second_length);

        _materials = tempArray;
    }


    private void HandleOnMasterConfigurationLoaded (IMasterConfigurationProcessor processor) {
        configIsLoaded = true;
    }
}
