using System.Collections.Generic;
using System.Reflection;
using ExperimentSDK;
using ExperimentSDK.Example.Scripts;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Game.Tests
{
	/// <summary>What the game's first scene holds for the survey: the store, the ads manager and
	/// ExperimentSDKManager, and the SDK's loading overlay prefab in Resources; or the SDK's sample.</summary>
	public static class SurveyScene
	{
		public const string AppKey = "survey-app-key";

		/// <summary>A fresh launch: ExperimentManager's static state is what a new process starts with.</summary>
		private static void Launch()
		{
			foreach (var name in new[] { "_isInitialized", "_preloader" })
			{
				var field = typeof(ExperimentManager).GetField(name, BindingFlags.Static | BindingFlags.NonPublic);
				field.SetValue(null, field.FieldType.IsValueType ? false : null);
			}
			StoreBilling.PaidProductIds.Clear();
			Host.RegisterResource("[EXP Preloader]", Host.Prefab("[EXP Preloader]", go =>
				new GameObject("Spinner").AddComponent<RotatePreloader>().transform.SetParent(go.transform, false)));
		}

		public static ExperimentSDKManager Build()
		{
			Launch();
			var fullVersion = ScriptableObject.CreateInstance<IAPInfo>();
			fullVersion.name = "FullVersion";
			var iaps = ScriptableObject.CreateInstance<IAPSettings>();
			Host.SetField(iaps, "IAPList", new List<IAPInfo> { fullVersion });
			Host.RegisterResource("IAPs", iaps);

			return Host.Build(() =>
			{
				var store = new GameObject("IAPController").AddComponent<IAPController>();
				store.PurchasePass = new IAPEvent(); store.Restore = new IAPEvent(); store.PurchaseFail = new IAPEvent();
				var ads = new GameObject("AdsManager").AddComponent<AdsManager>();
				Host.SetField(ads, "_adsServices", new Core.Services.AdsService[0]);
				var experiment = new GameObject("ExperimentSDKManager").AddComponent<ExperimentSDKManager>();
				experiment.KeyAndroid = AppKey;
				return experiment;
			});
		}

		public static ExampleScript BuildSample(bool cleanAuth)
		{
			Launch();
			return Host.Build(() =>
			{
				var sample = new GameObject("Example").AddComponent<ExampleScript>();
				Host.SetField(sample, "_applicationIdentifier", AppKey);
				Host.SetField(sample, "_cleanAuth", cleanAuth);
				return sample;
			});
		}
	}
}
