using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CrossPromoSDK;
using CrossPromoSDK.Advertisement.Cache;
using CrossPromoSDK.Auth;
using CrossPromoSDK.Configuration;
using CrossPromoSDK.Unity;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>A HostTest with the stand-in servers started for it and the code's server addresses pointed at them.</summary>
	public abstract class ServedTest : HostTest
	{
		protected readonly Servers.StubServer _server = Servers.StubServer.Start();

		protected ServedTest() => Environment.SetEnvironmentVariable("STUB_URL_MAP", _server.UrlMap);

		public override void Dispose()
		{
			base.Dispose();
			_server.Dispose();
		}
	}

	/// <summary>Each test starts on a fresh player with its own saved data folder, the game's statics
	/// as a new process has them and the Player's scenes registered.</summary>
	public abstract class HostTest : IDisposable
	{
		protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

		/// <summary>The device as the Player starts it: storage granted.</summary>
		protected HostTest()
		{
			UniAndroidPermission.Granted.Add(AndroidPermission.WRITE_EXTERNAL_STORAGE);
			Relaunch();
		}

		/// <summary>A later launch: a fresh player on the same saved data.</summary>
		protected void Relaunch()
		{
			Host.Reset();
			Application.persistentDataPath = DataPath;
			NewProcess();
			Scenes.Register();
		}

		public virtual void Dispose()
		{
			Host.Reset();
			NewProcess();
			Environment.SetEnvironmentVariable("STUB_URL_MAP", null);
			try { Directory.Delete(DataPath, true); } catch (IOException) { }
		}

		/// <summary>The consent scene's managers and the kept objects as the splash leaves them (a player
		/// outside the EU has agreed in the consent scene), beforeStart, a frame so that their Start runs,
		/// then the scene (none: null); returns once it has loaded.</summary>
		protected static void Launch(string scene = Scenes.MainMenu, Action beforeStart = null)
		{
			Host.Build(() => { Scenes.ConsentListeners(); Kept.Build(); });
			RalroLix.Consent.Agree(true);
			beforeStart?.Invoke();
			Host.Step();
			if (scene == null) return;
			SceneManager.LoadScene(scene);
			Host.Step(2);
		}

		/// <summary>A scene loaded as the game loads it, through the loading scene; true once it is done.</summary>
		protected static bool Load(string scene) =>
			Project.SceneLoader.LoadScene(scene, Scenes.LevelLoader, "ScreenLoader") != null && Loaded(scene);
		protected static bool Loaded(string scene, float seconds = 10) =>
			Host.RunUntil(() => SceneManager.GetActiveScene().name == scene && Project.SceneLoader.CurrentRequest.IsDone, seconds);

		/// <summary>Steps frames at the pace of real time, as the player does, so the SDKs' real-time
		/// timers keep up with the game's clock; false when maxSeconds pass first.</summary>
		public static bool RunRealtime(Func<bool> condition, float maxSeconds) =>
			Host.RunUntil(() => { if (condition()) return true; System.Threading.Thread.Sleep((int)(Host.FrameTime * 1000)); return false; }, maxSeconds);

		/// <summary>The parental gate once it shows its sum, and the answer a grown-up reads off it.</summary>
		public static (ParentalDialogController gate, int answer) Gate()
		{
			UnityEngine.UI.Text task = null;
			Assert.True(Host.RunUntil(() => !string.IsNullOrEmpty((task = PopupContainer.Instance?.GetComponentInChildren<ParentalDialogController>()?.GetComponentInChildren<UnityEngine.UI.Text>())?.text), 2f));
			return (task.GetComponentInParent<ParentalDialogController>(), task.text.TrimEnd('=', '?').Split('+').Sum(int.Parse));
		}

		/// <summary>A click on the button at path under root, as the user gives it.</summary>
		public static void Press(Component root, string path) => root.transform.Find(path).GetComponent<UnityEngine.UI.Button>().OnPointerClick(null);

		/// <summary>One frame with one finger at the screen point of a world position.</summary>
		public static void Touch(Vector3 world, TouchPhase phase)
		{
			Input.SetTouches(new Touch { position = Camera.main.WorldToScreenPoint(world), phase = phase });
			Host.Step();
		}

		/// <summary>Forgets what the game, its SDKs and the stand-ins keep in static fields, as a new process would (the saved data stays).</summary>
		private static void NewProcess()
		{
			const BindingFlags S = BindingFlags.Static | BindingFlags.NonPublic;
			foreach (var (type, field, value) in new (Type, string, object)[] {
				(typeof(FeedPlayerProgress), "_instance", null), (typeof(AdsManager), "_instance", null), (typeof(FeedGameplayContext), "_instance", null), (typeof(IAPSettings), "_instance", null),
				(typeof(TutorialController), "_currentTutorial", null), (typeof(TutorialController), "_tutorialHandler", null),
				(typeof(MusicSoundSwitch), "_firstEnter", true),
				(typeof(IAPController), "m_StoreController", null), (typeof(IAPController), "m_StoreExtensionProvider", null),
				(typeof(RemoteConfig), "_activated", false), (typeof(RemoteConfig), "_fetched", false), (typeof(RemoteConfig), "defaults", null),
				(typeof(ExperimentSDK.ExperimentManager), "_isInitialized", false), (typeof(ExperimentSDK.ExperimentManager), "_preloader", null),
				(typeof(UniClipboard), "_board", null),
				(typeof(RalroLix.ConsentInitializer), "_launchCounter", (byte)0), (typeof(RalroLix.ConsentInitializer), "_playerInEU", false),
				(typeof(RalroLix.ConsentInitializer), "_playerInUSA", false), (typeof(RalroLix.ConsentInitializer), "_internetAvaliable", false) })
				type.GetField(field, S).SetValue(null, value);
			((Dictionary<string, DateTime>)typeof(Core.Gameplay.Timer).GetField("_cachedTimers", S).GetValue(null)).Clear();
			foreach (var t in new[] { typeof(CrossPromotion), typeof(CrossPromoSingleton<AdvertisementCache>), typeof(CrossPromoAuthorization), typeof(RemoteConfiguration), typeof(CrossPromoSDK.Util.Log) })
			{
				foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsLiteral && !f.IsInitOnly))
					f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
				if (t.TypeInitializer == null) continue;
				// Reflection runs a type initializer only once per process; a call in IL runs it again.
				var rerun = new System.Reflection.Emit.DynamicMethod("cctor", null, Type.EmptyTypes, typeof(HostTest).Module, true);
				var il = rerun.GetILGenerator();
				il.Emit(System.Reflection.Emit.OpCodes.Call, t.TypeInitializer);
				il.Emit(System.Reflection.Emit.OpCodes.Ret);
				rerun.Invoke(null, null);
			}
			AppodealAds.Unity.Api.Appodeal.Shown.Clear();
			UnityEngine.Purchasing.StoreBilling.PaidProductIds.Clear();
			Firebase.Analytics.FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
			Firebase.Analytics.FirebaseAnalytics.Logged.Clear();
			Firebase.RemoteConfig.FirebaseRemoteConfig.ServerValues.Clear();
			UnityEngine.Analytics.DataPrivacy.OptedOut = false;
			LocalNotification.Scheduled.Clear();
			LocalNotification.Cancelled.Clear();
			Application.systemLanguage = SystemLanguage.English;
		}
	}
}
