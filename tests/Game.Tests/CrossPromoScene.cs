// The host's part of the cross-promotion runs: what Unity's loader would build from the editor's
// scene and prefab data. The game's services object carries IAPController, AdsManager and
// CrossPromoManager (with its app key); the SDK loads the "[CPS Preloader]" prefab and the IAP
// list "IAPs" by path. ColdStart stands for a new process: the SDK's static state starts over.
using System;
using System.Linq;
using System.Reflection;
using CrossPromoSDK;
using CrossPromoSDK.Advertisement.Cache;
using CrossPromoSDK.Auth;
using CrossPromoSDK.Configuration;
using CrossPromoSDK.Example.Scripts;
using CrossPromoSDK.Unity;
using Core.Services;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.Tests
{
	public static class CrossPromoScene
	{
		public const string AppKey = "cps-app-key";
		public const string PreloaderName = "[CPS Preloader]";

		/// <summary>The SDK's statics as a fresh process has them (saved PlayerPrefs are read again).</summary>
		public static void ColdStart()
		{
			foreach (var t in new[] { typeof(CrossPromotion), typeof(CrossPromoSingleton<AdvertisementCache>), typeof(CrossPromoAuthorization), typeof(RemoteConfiguration), typeof(CrossPromoSDK.Util.Log) })
			{
				foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsLiteral && !f.IsInitOnly))
					f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
				if (t.TypeInitializer == null) continue;
				// Reflection runs a type initializer only once per process; a call in IL runs it again.
				var rerun = new System.Reflection.Emit.DynamicMethod("cctor", null, Type.EmptyTypes, typeof(CrossPromoScene).Module, true);
				var il = rerun.GetILGenerator();
				il.Emit(System.Reflection.Emit.OpCodes.Call, t.TypeInitializer);
				il.Emit(System.Reflection.Emit.OpCodes.Ret);
				rerun.Invoke(null, null);
			}
		}

		static void RegisterAssets()
		{
			Host.RegisterResource(PreloaderName, Host.Prefab(PreloaderName, go =>
			{
				var spinner = new GameObject("Spinner");
				spinner.transform.SetParent(go.transform, false);
				Host.SetField(spinner.AddComponent<RotatePreloader>(), "speed", 90f);
			}));
			var fullVersion = ScriptableObject.CreateInstance<IAPInfo>();
			fullVersion.name = "FullVersion";
			fullVersion.androidStoreProductId = "com.example.game.fullversion";
			var iaps = ScriptableObject.CreateInstance<IAPSettings>();
			Host.SetField(iaps, "IAPList", new System.Collections.Generic.List<IAPInfo> { fullVersion });
			Host.RegisterResource("IAPs", iaps);
		}

		/// <summary>The game's services object, as the first scene holds it.</summary>
		public static CrossPromoManager BuildServices()
		{
			RegisterAssets();
			return Host.Build(() =>
			{
				var go = new GameObject("Services");
				var iap = go.AddComponent<IAPController>();
				iap.PurchasePass = new IAPEvent(); iap.Restore = new IAPEvent(); iap.PurchaseFail = new IAPEvent();
				Host.SetField(go.AddComponent<AdsManager>(), "_adsServices", new AdsService[0]);
				var manager = go.AddComponent<CrossPromoManager>();
				manager.KeyAndroid = AppKey;
				manager.KeyIos = AppKey;
				return manager;
			});
		}

		/// <summary>The SDK's demo screen: an event system, the Load and Show buttons and CrossPromoExample
		/// (no auto-load; Show becomes pressable once a promotion has loaded).</summary>
		public static CrossPromoExample BuildDemo()
		{
			RegisterAssets();
			new GameObject("EventSystem").AddComponent<EventSystem>();
			return Host.Build(() =>
			{
				var example = new GameObject("CrossPromoExample").AddComponent<CrossPromoExample>();
				Host.SetField(example, "_appKey", AppKey);
				Host.SetField(example, "_debugMode", true);
				Host.SetField(example, "_activateShowButtonOnLoad", true);
				Host.SetField(example, "_loadButton", new GameObject("Load").AddComponent<Button>());
				Host.SetField(example, "_showButton", new GameObject("Show").AddComponent<Button>());
				return example;
			});
		}

		/// <summary>Steps frames at the pace of real time, as the player does, so the SDK's real-time
		/// timers keep up with the game's clock; false when maxSeconds pass first.</summary>
		public static bool RunRealtime(Func<bool> condition, float maxSeconds) =>
			Host.RunUntil(() => { if (condition()) return true; System.Threading.Thread.Sleep((int)(Host.FrameTime * 1000)); return false; }, maxSeconds);

		/// <summary>The web view of the ad on screen, or null.</summary>
		public static UniWebView ShownAd() => UnityEngine.Object.FindObjectsOfType<UniWebView>().FirstOrDefault(w => w.IsShowing);

		/// <summary>True while the preloader's spinner is on screen.</summary>
		public static bool PreloaderShown() => UnityEngine.Object.FindObjectOfType<RotatePreloader>() != null;
	}
}
