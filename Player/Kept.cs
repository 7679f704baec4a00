// The objects that the splash scene holds and keeps across scenes (their Awake or Start calls
// DontDestroyOnLoad), each once, as Unity's loader would build them from the editor's data: the
// settings asset, sound, purchases, Remote Config, parental gate, popups with their prefabs, banners,
// localization, progress sync, notifications and the two SDK managers; with them the splash's own
// launch counter and device bonus, which run once a launch. The resources that the code loads by
// path (the SDKs' preloader prefabs, blank sound clips; the pie's prefabs come with the settings).
using System.Collections.Generic;
using System.Linq;
using Project.Dialogs;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	/// <summary>
	/// Has two entry points. RegisterResources puts the blank clips and the preloader prefabs in
	/// the resource table. Build creates the kept objects and returns the sound object.
	/// </summary>
	public static class Kept
	{
		/// <summary>
		/// BannerPlacement names the main menu's bottom banner. Each key goes to both platforms of
		/// its SDK manager, and BonusId goes to the device bonus.
		/// </summary>
		public const string BannerPlacement = "main_menu", CrossPromoKey = "cps-app-key", SurveyKey = "survey-app-key", BonusId = "bonus_tablet";
		/// <summary>Blank clips under Resources/Sounds: id, and the seconds each lasts.</summary>
		private static readonly (string name, float seconds)[] Clips = { ("00001", 2f), ("00002_en", 1f), ("00002_ru", 1f), ("00003", 0.5f), ("00004_en", 1f), ("00005", 2f) };

		/// <summary>
		/// Sizes each clip to its listed length: seconds × 1000 samples, mono, at 1000 Hz. For
		/// example, ("00003", 0.5) gets 500 samples and lasts 0.5 s.
		/// </summary>
		public static void RegisterResources()
		{
			foreach (var (name, seconds) in Clips) Host.RegisterResource("Sounds/" + name, AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false));
			// The two preloaders differ only in their RotatePreloader type, one of them from the
			// ExperimentSDK namespace. Each turns a Spinner child at speed 90.
			Host.RegisterResource("[CPS Preloader]", Host.Prefab("[CPS Preloader]", go => Make.Set(Make.Go("Spinner", go.transform).AddComponent<RotatePreloader>(), ("speed", 90f))));
			Host.RegisterResource("[EXP Preloader]", Host.Prefab("[EXP Preloader]", go => Make.Set(Make.Go("Spinner", go.transform).AddComponent<ExperimentSDK.RotatePreloader>(), ("speed", 90f))));
		}

		/// <summary>Builds the kept objects; returns the sound manager's object, which the splash holds inactive until it loads the menu.</summary>
		public static GameObject Build()
		{
			// The order matters here. The settings are attached to GameplaySettings before
			// anything reads them through the instance, and the pie prefabs are registered from
			// the same settings object.
			var settings = GameAsset.Build();
			new GameObject("GameplaySettings").AddComponent<GameplaySettings>().feedGameplaySettings = settings;
			FeedingPieScene.RegisterPrefabs(settings);
			var sound = Sounds();
			var iap = new GameObject("IAPController").AddComponent<IAPController>();
			// Each IAP event gets its own new instance.
			iap.PurchasePass = new IAPEvent(); iap.Restore = new IAPEvent(); iap.PurchaseFail = new IAPEvent();
			new GameObject("RemoteConfig").AddComponent<RemoteConfig>();
			new GameObject("ParentalGateManager").AddComponent<ParentalGateManager>();
			// MainMenuScene later finds the FullVersion popup's rect in these infos.
			new GameObject("PopupManager").AddComponent<PopupManager>().PopupInfos = Popups();
			// There are no top banners; the only bottom banner is in the main menu, under
			// BannerPlacement.
			Make.Set(new GameObject("BannerAdsController").AddComponent<BannerAdsController>(), ("_topBannersScenes", new List<BannerSceneInfo>()),
				("_bottomBannersScenes", new List<BannerSceneInfo> { new BannerSceneInfo { SceneName = Scenes.MainMenu, Placement = BannerPlacement } }));
			new GameObject("LocalizationController").AddComponent<Project.Controllers.LocalizationController>();
			new GameObject("ProgressSync").AddComponent<ProgressSync>();
			// Sets up two notifications: the first, marked Continuous, shows after 2 days; the
			// second after 7.
			Make.Set(new GameObject("Notifications").AddComponent<NotificationBridge>(), ("_config", Make.Asset<NotificationConfig>("NotificationConfig", ("_notifications", new List<NotificationDesc> {
				new NotificationDesc { Continuous = true, MessageKeys = new[] { "NOTIFICATION_HUNGRY" }, ShowAfterDays = 2 },
				new NotificationDesc { MessageKeys = new[] { "NOTIFICATION_COME_BACK" }, ShowAfterDays = 7 } }))));
			var promo = new GameObject("CrossPromoManager").AddComponent<CrossPromoManager>();
			// Both SDK managers use one key for Android and iOS.
			promo.KeyAndroid = promo.KeyIos = CrossPromoKey;
			var survey = new GameObject("ExperimentSDKManager").AddComponent<ExperimentSDKManager>();
			survey.KeyAndroid = survey.KeyIos = SurveyKey;

			new GameObject("Stats").AddComponent<StatsController>();
			DeviceBonus.DeviceInfo Device(string id, string name) => new DeviceBonus.DeviceInfo { DeviceId = id, DeviceName = name };
			// The device bonus opens the Pig and Honey, the same pair as the third open step in
			// GameAsset. The Where yields the single Honey product.
			Make.Set(new GameObject("DeviceBonus").AddComponent<DeviceBonus>(), ("_bonusId", BonusId), ("_deviceNames", new List<DeviceBonus.DeviceInfo> { Device("KT-1", "KidTab One"), Device("KT-2", "KidTab Two") }),
				("_animalsToOpen", new List<AnimalSettings> { settings.GetAnimal(GameAsset.Pig) }), ("_productsToOpen", settings.products.Where(p => p.ItemId == GameAsset.Honey).ToList()));
			// Only the sound object is returned; the other objects built here are not.
			return sound;
		}

		/// <summary>Music, action sounds, idle voice and timer of each scene, and the default actions.</summary>
		private static GameObject Sounds()
		{
			// SfxVoice is always empty for the actions built here.
			SceneActionSounds Action(string name, int[] sfx, int[] voice) => new SceneActionSounds { ActionName = name, Sfx = sfx, VoiceIds = voice, SfxVoice = new int[0] };
			// sfxIdle is always empty, and idle is stored as the scene's Timer.
			SceneSoundInfo Info(string scene, int[] music, int[] voiceIdle, float idle, params SceneActionSounds[] actions) =>
				Make.Asset<SceneSoundInfo>(scene, ("sceneName", scene), ("MusicInScene", music), ("voiceIdle", voiceIdle), ("sfxIdle", new int[0]), ("Actions", actions), ("Timer", idle));
			var go = new GameObject("SoundManager");
			var sm = go.AddComponent<SoundManager>();
			// Adds five separate AudioSources to the one object, one for each channel field.
			sm.MusicSource = go.AddComponent<AudioSource>(); sm.SfxSource = go.AddComponent<AudioSource>(); sm.LoopSource = go.AddComponent<AudioSource>();
			sm.VoiceSource = go.AddComponent<AudioSource>(); sm.IdleSource = go.AddComponent<AudioSource>();
			sm.GameSoundsKeys = new List<string>();
			// The default info has no music and no idle voice, a timer of 10, and three actions
			// for the first entry and for popups appearing and closing.
			sm.DefaultSoundsInfo = Info("Default", new int[0], new int[0], 10f, Action("on_enter_first", new[] { 3 }, new int[0]),
				Action("popup_appear", new[] { 3 }, new int[0]), Action("popup_close", new[] { 3 }, new int[0]));
			// Covers four scenes. The menu has its own music, an idle voice, a timer of 3 and a
			// tap action. The two feeding scenes share one music entry and have no actions.
			// Washing lists a wash action with no sounds.
			sm.ScenesSoundInfo = new[] { Info(Scenes.MainMenu, new[] { 1 }, new[] { 4 }, 3f, Action("tap", new[] { 3 }, new[] { 2 })),
				Info(Scenes.Feeding, new[] { 5 }, new int[0], 10f), Info(Scenes.FeedingPie, new[] { 5 }, new int[0], 10f),
				Info(Scenes.Washing, new[] { 5 }, new int[0], 10f, Action("wash", new int[0], new int[0])) };
			return go;
		}

		// ---------- popup prefabs ----------
		private static PopupInfos Popups()
		{
			// The cast needs the popup's root to carry a RectTransform; otherwise it throws
			// InvalidCastException.
			PopupInfos.PopupData Data(PopupManager.TPopupType type, Component popup) => new PopupInfos.PopupData { Type = type, PopupRect = (RectTransform)popup.transform };
			var infos = ScriptableObject.CreateInstance<PopupInfos>();
			// Eight entries, one for each popup type.
			infos.PopupDatas = new[]
			{
				Data(PopupManager.TPopupType.Level, LevelPopup()),
				Data(PopupManager.TPopupType.Fedup, Make.Popup<PopupController>("FedUpPopup", (go, c) =>
				{
					// The fed-up popup's countdown drives the timer component through _time.
					var timer = Make.UI("Timer", go.transform);
					var time = Make.Set(timer.AddComponent<TimerController>(), ("_timerText", Make.Txt("Text", timer.transform)));
					Make.Set(Make.UI("Countdown", go.transform).AddComponent<AllFedUpTimerController>(), ("_time", time));
				})),
				Data(PopupManager.TPopupType.FullVersion, FullVersionPopup()),
				Data(PopupManager.TPopupType.PremiumAnimal, Make.Popup<RewardPopupController>("PremiumAnimalPopup", (go, c) => Host.Bind(Make.UI("WatchAd", go.transform).AddComponent<Button>().onClick, c, "ShowAds"))),
				Data(PopupManager.TPopupType.ParentalGate, Make.Popup<ParentalDialogController>("ParentalGatePopup", (go, c) =>
				{
					Make.Set(c, ("_taskLabel", Make.Txt("Task", go.transform)));
					// Nine answer buttons, Answer1 to Answer9. Each carries its number as
					// _taskResult, and its click is bound to its own OnClick.
					for (var n = 1; n <= 9; n++)
					{
						var answer = Make.UI("Answer" + n, go.transform);
						Host.Bind(answer.AddComponent<Button>().onClick, Make.Set(answer.AddComponent<ParentalDialogButton>(), ("_taskResult", n)), "OnClick");
					}
				})),
				Data(PopupManager.TPopupType.Noads, Make.Popup<PopupController>("NoAdsPopup")),
				Data(PopupManager.TPopupType.Vote, Make.Popup<VotingController>("VotePopup", (go, c) =>
				{
					c.EnabledStarSprite = Make.Blank(); c.DisabledStarSprite = Make.Blank();
					c.LikeGameUrlAndroid = "https://store.example/app";
					// Five stars, Star0 to Star4; each star's button calls Voting with its index,
					// 0 to 4. The send panel and the enabled OK start hidden.
					c.Stars = Enumerable.Range(0, 5).Select(i => Make.UI("Star" + i, go.transform).AddComponent<RawImage>()).ToArray();
					for (var i = 0; i < 5; i++) Host.Bind(c.Stars[i].gameObject.AddComponent<Button>().onClick, c, "Voting", i);
					c.VotePanel = Make.UI("Vote", go.transform); c.SendPanel = Make.UI("Send", go.transform, false);
					c.OkEnabled = Make.UI("OkEnabled", go.transform, false); c.OkDisabled = Make.UI("OkDisabled", go.transform);
				})),
				Data(PopupManager.TPopupType.BonusAnimal, Make.Popup<BonusAnimalPopupController>("BonusAnimalPopup", (go, c) =>
					Make.Set(c, ("_animalImage", Make.Img("Animal", go.transform)), ("_text", Make.Txt("Text", go.transform, "A gift for {0} owners!"))))),
			};
			return infos;
		}

		/// <summary>The new level: the animal, the level and places for one to three products.</summary>
		private static Component LevelPopup() => Make.Popup<LevelPopupController>("LevelPopup", (go, c) =>
		{
			// Place n holds n images and n names; for example, Products2 has Image0, Image1, Name0
			// and Name1. All three places start inactive.
			var places = Enumerable.Range(1, 3).Select(n =>
			{
				var place = Make.UI("Products" + n, go.transform, false);
				return new LevelPopupController.ProductPlace
				{
					PlaceTransform = (RectTransform)place.transform,
					ProductImages = Enumerable.Range(0, n).Select(i => Make.Img("Image" + i, place.transform)).ToList(),
					ProductNames = Enumerable.Range(0, n).Select(i => Make.Txt("Name" + i, place.transform)).ToList(),
				};
			}).ToArray();
			Make.Set(c, ("_animalImage", Make.Img("Animal", go.transform)), ("_levelCountText", Make.Txt("Level", go.transform)), ("_productPlaces", places));
		});

		/// <summary>The shop: close, buy the full version with its price, restore; each button bound as in the editor.</summary>
		private static FullVersionPopupController FullVersionPopup() => Make.Popup<FullVersionPopupController>("FullVersionPopup", (go, c) =>
		{
			// The one full-version IAP entry feeds both the buy button and its localized price.
			var fullVersion = IAPSettings.Instance.GetIAPByName("FullVersion");
			var close = Make.UI("Close", go.transform);
			// Close is bound to the controller's Close and is also set as its close button.
			Host.Bind(close.AddComponent<Button>().onClick, c, "Close");
			Make.Set(c, ("_closeButton", close));
			var buy = Make.UI("Buy", go.transform);
			Host.Bind(buy.AddComponent<Button>().onClick, Make.Set(buy.AddComponent<IAPBuyItem>(), ("_product", fullVersion)), "BuyItem");
			Make.Txt("Price", buy.transform).gameObject.AddComponent<LocalizedPrice>().Info = fullVersion;
			var restore = Make.UI("Restore", go.transform);
			// Restore is bound to its own IAPRestoreButton, not to the popup controller.
			Host.Bind(restore.AddComponent<Button>().onClick, restore.AddComponent<IAPRestoreButton>(), "Restore");
		});
	}
}
