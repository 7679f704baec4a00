/*
 * Keeps the app name, a major.minor.build version and settings for scenes fetched as asset
 * bundles, stored as an asset in Resources. The current property loads that asset once, or creates
 * an unsaved in-memory instance with default values when it is absent. Version parts roll over
 * like digits: build and minor run 0–9 and carry into the next part, and each build bump also
 * stamps buildVersionCode from the UTC clock. The full app name joins name, platform and version,
 * and it is part of every external bundle URL.
 */
using UnityEngine;
using System;

/// <summary>
/// Project version settings. The singleton instance of the class accommodates it to the Resources catalog.
/// </summary>

public class MGProjectBuildInfo : ScriptableObject {

	public const string ASSET_NAME = "ProjectBuildInfo";
	public const string ASSET_PATH = "Assets/Core/Resources/"+ASSET_NAME+".asset";
	public const string BUNDLES_PATH = "/Bundles";

	public string appName = "app";

	/// <summary>
	/// Build and minor are single digits so that UpdateBuildVersion and IncMinorVersion can carry
	/// at 9.
	/// </summary>
	[Header("Version"), SerializeField, Range(0, 9)]
	private int minorVersion = 0;
	[SerializeField, Range(0, 9)]
	private int buildVersion = 0;
	[SerializeField]
	private int majorVersion = 1;
	[SerializeField]
	private int buildVersionCode = 0;

	[Header("Bundles"), SerializeField]
	private bool useExternalScenes = false;
	[SerializeField]
	private string externalAppUrl = "http://";
	[SerializeField]
	private string[] externalScenes = null;

	private static MGProjectBuildInfo _current= null;

	public static MGProjectBuildInfo current {
		get{
			if (_current == null) {
				_current = Resources.Load (ASSET_NAME, typeof(MGProjectBuildInfo))  as MGProjectBuildInfo;
				if (_current == null) {
					_current = MGProjectBuildInfo.CreateInstance<MGProjectBuildInfo>();
					// The fallback instance is never saved as an asset, so external scenes stay
					// off and versions stay at their defaults.
					_current.name = ASSET_NAME;
				}
			}
				return _current;
		}
	}

	public void SetExternalScenes(string[] scenes){
		// A null list is ignored so the stored list is never replaced by null.
		if (scenes == null) {
			return;
		}
		externalScenes = scenes;
	}
	public string[] GetExternalScenes(){
		return externalScenes;
	}

	public bool SceneIsExternal(string sceneName){
		if (!useExternalScenes) {
			return false;
		}
		// Length is read without a null check, so externalScenes must be set whenever
		// useExternalScenes is on; an empty array means no scene is external.
		if (externalScenes.Length == 0) {
			return false;
		}
		for (int i = 0; i < externalScenes.Length; i++) {
			if (externalScenes [i] == sceneName) {
				return true;
			}
		}
		return false;
	}

	public string GetExternalAppUrl(){
		return externalAppUrl+GetFullAppName()+"/";
	}

	public string GetExternalSceneUrl(string sceneName){
		// The base URL is joined directly to the full app name, so it needs its own trailing
		// slash; with base U, app name app, Android and version 1.2.3, scene Menu gives U +
		// app.android.1.2.3/Bundles/Menu.unity3d.
		return externalAppUrl+GetFullAppName()+BUNDLES_PATH+"/"+sceneName+".unity3d";
	}

	public int BuildVersion {
		get {
			return buildVersion;
		}
	}

	public int BuildVersionCode {
		get {
			return buildVersionCode;
		}
	}

	/// <summary>
	/// Example: 1.2.9 becomes 1.3.0 and 1.9.9 becomes 2.0.0; the version code is refreshed in every
	/// case.
	/// </summary>
	public void UpdateBuildVersion(){
		if (buildVersion < 9) {
			buildVersion++;
		} else {
			IncMinorVersion ();
		}
		UpdateBuildVersionCode ();
	}

	public void UpdateBuildVersionCode(){
		// Eight digits for year, month, day and UTC hour, so builds within the same hour share a
		// code; the largest possible value, 99123123, fits in an int.
		buildVersionCode = int.Parse (DateTime.UtcNow.ToString ("yyMMddHH"));
	}


	public void IncMinorVersion(){
		if (minorVersion < 9) {
			minorVersion++;
			buildVersion = 0;
		} else {
			IncMajorVersion ();
		}
	}

	public void IncMajorVersion(){
		majorVersion++;
		minorVersion = 0;
		buildVersion = 0;
	}

	void OnEnable(){
		// Negative values from an edited asset are clamped when it loads; major and minor go to 0
		// but build goes to 1.
		if (minorVersion < 0) {
			minorVersion = 0;
		}
		if (majorVersion < 0) {
			majorVersion = 0;
		}
		if (buildVersion < 0) {
			buildVersion = 1;
		}
		if (string.IsNullOrEmpty (appName)) {
			appName = "app";
		}
	}


	public string GetShortVersionString(){
		return majorVersion.ToString()+"."+minorVersion.ToString();
	}

	public string GetVersionString(){
		return GetShortVersionString()+"."+buildVersion.ToString();
	}

	public string GetFullAppName(){
		return appName+"."+ GetRuntimePlatformName()+"."+GetVersionString();
	}

	/// <summary>
	/// Editors on Windows and macOS map to the same token as their desktop players, and any
	/// platform not listed becomes other.
	/// </summary>
	public static string GetRuntimePlatformName(){
		string name;

		if (Application.platform == RuntimePlatform.Android) {
			name = "android";
		} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
			name = "ios";
		} else 
		if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor) {
			name = "windows";
		} else 
		if (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor) {
			name = "osx";
		} else if (Application.platform == RuntimePlatform.WebGLPlayer) {
			name = "web";
		} else {
			name = "other";
		}

		return name;
	}

}
