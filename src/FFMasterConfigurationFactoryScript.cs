/*
 * Configures each configuration manager as the factory creates it. Register hooks ModifyCreation
 * into creation of that type, so ModifyCreation runs once per created GameObject. It copies the
 * inspector settings onto the manager and subscribes logging handlers for the load outcomes. It
 * declares the content type of each config key and maps live asset URLs to bundled resource paths.
 * Finally it attaches an FFMaterialUpdater holding this script's material configs, which that
 * updater later fetches and applies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Valtelor;

/// <summary>
/// Factory hook that configures each ValtelorConfigurationManager as it is created, copying inspector
/// settings and attaching a material updater.
/// </summary>
public class FFMasterConfigurationFactoryScript : MonoBehaviour, IFactoryScript {

	public ValtelorConfigurationSettings settings;
	public FFMaterialUpdater.MaterialConfig[] materials;
	public void Register() {
		// Must run before the manager is created, otherwise ModifyCreation is never applied to it.
		ValtelorManagementFactory.RegisterCreateMethod<ValtelorConfigurationManager> ( ModifyCreation );
	}
	
	public void ModifyCreation( GameObject go ) {
		// Expects the created GameObject to already carry a ValtelorConfigurationManager; without
		// one, s is null and the first assignment throws.
		ValtelorConfigurationManager s = go.GetComponent<ValtelorConfigurationManager>(); 
		s.UpdateOnStartup = settings.UpdateOnStartup;
		s.UpdateIntervalSeconds = settings.UpdateIntervalSeconds;
		s.LowerAppVersionBrandSupport = settings.LowerAppVersionBrandSupport;
		s.MinAppVersionSupported = settings.MinAppVersionSupported;
		s.UseBrandServerConfiguration = settings.UseBrandServerConfiguration;
		s.UseDefaultResourcesConfiguration = settings.UseDefaultResourcesConfiguration;
		s.UseDefaultDiscConfiguration = settings.UseDefaultDiscConfiguration;
		s.UseDefaultServerConfiguration = settings.UseDefaultServerConfiguration;
		
		// Each failure kind logs at its own level: invalid as a warning, failure as an error, and
		// exceptions through LogException.
		s.onMasterConfigurationLoaded += m_onMasterConfigurationLoaded;
		s.onMasterConfigurationLoadedException += m_onMasterConfigurationLoadedException;
		s.onMasterConfigurationLoadedFailure += m_onMasterConfigurationLoadedFailure;
		s.onMasterConfigurationLoadedInvalid += m_onMasterConfigurationLoadedInvalid;
		
		SetKeyContentTypes(s);
		MapURLs(s);

        // The updater is added to the same GameObject, and its array is extended with the
        // inspector materials.
        FFMaterialUpdater mUpdater = go.AddComponent<FFMaterialUpdater>();
        mUpdater.addMaterialsConfigs(materials);
	}

	void m_onMasterConfigurationLoadedInvalid (string obj) {
		Debug.LogWarning(obj);
	}

	void m_onMasterConfigurationLoadedFailure (string obj) {
		Debug.LogError(obj);
	}

	void m_onMasterConfigurationLoadedException (System.Exception obj) {
		Debug.LogException(obj);
	}

	void m_onMasterConfigurationLoaded (IMasterConfigurationProcessor obj) {
		// Assumes the processor is a ValtelorConfigurationManager; any other type makes s null and
		// the next line throws.
		ValtelorConfigurationManager s = obj as ValtelorConfigurationManager;
		List<string> keys = s.GetKeys();
		foreach (string key in keys) {
			string index = s.GetSelectedIndexForKey(key);
			ConfigOption co = s.GetSelectedConfigOptionForKey(key);
			string content = co.ToString();
			Debug.Log("Key: " + key + " Index: " + index + " Content: " + content, this);
		}
	}

	/// <summary>
	/// Tells the manager how to interpret each key's content: images, audio, strings, a boolean and
	/// a long.
	/// </summary>
	private void SetKeyContentTypes (ValtelorConfigurationManager m) {
		m.SetContentTypeForKey("atlas_main_menu", "image");
		m.SetContentTypeForKey("atlas_mascot", "image");
		m.SetContentTypeForKey("league_active", "boolean");
		m.SetContentTypeForKey("league_name", "string");
		m.SetContentTypeForKey("league_description", "string");
		m.SetContentTypeForKey("league_logo", "image");
		m.SetContentTypeForKey("league_mascot_count", "long");
		m.SetContentTypeForKey("atlas_mascot_banner", "image");
		m.SetContentTypeForKey("sound_bg_challenge", "audio");
		m.SetContentTypeForKey("sound_bg_game", "audio");
		m.SetContentTypeForKey("sound_bg_menu", "audio");
		m.SetContentTypeForKey("sound_bg_tournament", "audio");
		m.SetContentTypeForKey("sound_button_click", "audio");
		m.SetContentTypeForKey("sound_announcer_goal", "audio");
	}

	public void MapURLs (ValtelorConfigurationManager m) {
		//Main Menu Logo
		m.MapLiveURLToResourceURL("http://com.valtelor.stage.s3.amazonaws.com/media/2015/04/01/11219557.png", "resources://Configurations/Images/Atlases/MainMenuTexture");
		//League Logo
		m.MapLiveURLToResourceURL("http://com.valtelor.stage.s3.amazonaws.com/media/2015/03/02/4914737.png", "resources://Configurations/Images/LeagueLogos/LeagueLogo01");
		//Mascot
		m.MapLiveURLToResourceURL ("http://com.valtelor.stage.s3.amazonaws.com/media/2015/03/11/4914794.png", "resources://Configurations/Images/Atlases/DefaultMascotTexture");
		//Mascot Banner
		m.MapLiveURLToResourceURL ("http://com.valtelor.stage.s3.amazonaws.com/media/2015/03/11/4914795.png", "resources://Configurations/Images/Atlases/DefaultMascotBannerTexture");

	}


}
