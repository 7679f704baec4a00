// The host's part of the main menu: what Unity's loader would build from the editor's data, which is
// not written here: the settings assets, the objects that the start scene keeps across scenes
// (settings, purchases, sounds, popups, parental gate), the MainMenu scene (carousel of animal
// tiles, play button, popup container, navigation) and the popup prefabs. Serialized fields are set
// before Awake, as the loader does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Project.Dialogs;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Tests
{
	public static class MainMenuScene
	{
		public const string Hungry = "bunny", Resting = "bear", Locked = "fox", Premium = "lion";
		private static Component FullVersionPrefab;
		public static readonly Sprite SimpleLocker = MakeSprite(), PremiumLocker = MakeSprite();

		private static Sprite MakeSprite() => Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f));

		private static T Asset<T>(string name, params (string field, object value)[] fields) where T : ScriptableObject
		{
			var a = ScriptableObject.CreateInstance<T>();
			a.name = name;
			foreach (var (f, v) in fields) Host.SetField(a, f, v);
			return a;
		}

		/// <summary>The game's settings asset: the first two animals open at start, the locked one opens
		/// by level after them, the premium one (when asked for) belongs to the full version.</summary>
		public static FeedGameplaySettings Settings(bool withPremium = false)
		{
			var ids = withPremium ? new[] { Hungry, Resting, Locked, Premium } : new[] { Hungry, Resting, Locked };
			var animals = ids.Select((id, i) => Asset<AnimalSettings>(id, ("_animalId", id), ("_isOpenedOnStart", i < 2), ("_image", MakeSprite()))).ToList();
			ItemSettings Item(string id, bool open) => Asset<ItemSettings>(id, ("_itemId", id), ("_isOpenedOnStart", open), ("_image", MakeSprite()));
			OpenStep Step(string name, int animal, params ItemSettings[] items) => new OpenStep { name = name, animal = animals[animal], products = items.ToList() };
			var s = ScriptableObject.CreateInstance<FeedGameplaySettings>();
			s.products = new List<ItemSettings> { Item("milk", true), Item("berry", false), Item("honey", false) };
			s.animals = animals;
			s.levelsOpenLogic = new List<OpenStep> { Step("1", 0, s.products[0]), Step("2", 1), Step("3", 2, s.products[1], s.products[2]) };
			s.fullVersionSteps = withPremium ? new List<OpenStep> { Step("4", 3) } : new List<OpenStep>();
			s.itemsOpenLogicPie = new List<PieOpenStep>();
			s.itemsPremium = new List<ItemSettings>();
			s.bonuses = new List<Bonus>();
			s.porridgeColors = new List<Color> { new Color(1f, 0.8f, 0.2f, 1f) };
			return s;
		}

		/// <summary>Forgets what the game keeps in static fields between scenes, as a new process would.</summary>
		public static void ForgetStatics()
		{
			const BindingFlags F = BindingFlags.Static | BindingFlags.NonPublic;
			typeof(FeedPlayerProgress).GetField("_instance", F).SetValue(null, null);
			typeof(FeedGameplayContext).GetField("_instance", F).SetValue(null, null);
			typeof(RemoteConfig).GetField("_activated", F).SetValue(null, false);
			typeof(RemoteConfig).GetField("_fetched", F).SetValue(null, false);
			((Dictionary<string, DateTime>)typeof(Core.Gameplay.Timer).GetField("_cachedTimers", F).GetValue(null)).Clear();
		}

		private static GameObject UI(string name, Transform parent = null, bool active = true)
		{
			var go = new GameObject(name);
			go.AddComponent<RectTransform>();
			if (parent != null) go.transform.SetParent(parent, false);
			go.SetActive(active);
			return go;
		}

		private static Image Img(string name, Transform parent, bool active = true) => UI(name, parent, active).AddComponent<Image>();
		private static Text Txt(string name, Transform parent) => UI(name, parent).AddComponent<Text>();
		private static void Set(object target, params (string field, object value)[] fields) { foreach (var (f, v) in fields) Host.SetField(target, f, v); }

		/// <summary>The objects the start scene leaves behind (DontDestroyOnLoad), then a frame so that
		/// their Start runs, then the MainMenu scene; returns once the menu has loaded.</summary>
		public static void Launch(FeedGameplaySettings settings)
		{
			ForgetStatics();
			Host.RegisterScene("MainMenu", () => Build(settings.animals));
			foreach (var name in new[] { "LevelLoader", "Feeding", "FeedingPie", "Washing" }) Host.RegisterScene(name);
			Host.Build(() => BuildServices(settings));
			Host.Step();
			UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
			Host.Step(2);
		}

		public static void BuildServices(FeedGameplaySettings settings)
		{
			new GameObject("GameplaySettings").AddComponent<GameplaySettings>().feedGameplaySettings = settings;
			var iap = new GameObject("IAPController").AddComponent<IAPController>();
			iap.PurchasePass = new IAPEvent(); iap.Restore = new IAPEvent(); iap.PurchaseFail = new IAPEvent();
			new GameObject("ParentalGateManager").AddComponent<ParentalGateManager>();
			new GameObject("RemoteConfig").AddComponent<RemoteConfig>();

			var sounds = new GameObject("SoundManager");
			var sm = sounds.AddComponent<SoundManager>();
			AudioSource Src() => sounds.AddComponent<AudioSource>();
			sm.MusicSource = Src(); sm.SfxSource = Src(); sm.LoopSource = Src(); sm.VoiceSource = Src(); sm.IdleSource = Src();
			sm.GameSoundsKeys = new List<string>();
			SceneSoundInfo Info(string name) { var i = ScriptableObject.CreateInstance<SceneSoundInfo>(); i.name = name; i.MusicInScene = i.voiceIdle = i.sfxIdle = new int[0]; i.Actions = new SceneActionSounds[0]; i.Timer = 10; return i; }
			sm.DefaultSoundsInfo = Info("Default");
			sm.ScenesSoundInfo = new[] { Info("MainMenu") };

			var infos = ScriptableObject.CreateInstance<PopupInfos>();
			infos.PopupDatas = new[]
			{
				Data(PopupManager.TPopupType.Level, LevelPopup()),
				Data(PopupManager.TPopupType.Fedup, FedUpPopup()),
				Data(PopupManager.TPopupType.FullVersion, FullVersionPrefab = FullVersionPopup()),
				Data(PopupManager.TPopupType.PremiumAnimal, Popup<RewardPopupController>("PremiumAnimalPopup")),
				Data(PopupManager.TPopupType.ParentalGate, ParentalGatePopup()),
				Data(PopupManager.TPopupType.Noads, Popup<PopupController>("NoAdsPopup")),
				Data(PopupManager.TPopupType.Vote, Popup<VotingController>("VotePopup", (go, c) =>
				{
					c.EnabledStarSprite = MakeSprite(); c.DisabledStarSprite = MakeSprite();
					c.LikeGameUrlAndroid = "https://store.example/app";
					c.Stars = Enumerable.Range(0, 5).Select(i => UI("Star" + i, go.transform).AddComponent<RawImage>()).ToArray();
					c.VotePanel = UI("Vote", go.transform); c.SendPanel = UI("Send", go.transform, false);
					c.OkEnabled = UI("OkEnabled", go.transform, false); c.OkDisabled = UI("OkDisabled", go.transform);
				})),
			};
			new GameObject("PopupManager").AddComponent<PopupManager>().PopupInfos = infos;
		}

		private static PopupInfos.PopupData Data(PopupManager.TPopupType type, Component popup) =>
			new PopupInfos.PopupData { Type = type, PopupRect = (RectTransform)popup.transform };

		// ---------- popup prefabs ----------
		private static T Popup<T>(string name, Action<GameObject, T> build = null) where T : PopupController
		{
			T c = null;
			Host.Prefab(name, go =>
			{
				go.AddComponent<RectTransform>();
				c = go.AddComponent<T>();
				c.AppearSoundId = "popup_appear";
				c.CloseSoundId = "popup_close";
				Set(c, ("_closeOnBack", true), ("_id", name));
				build?.Invoke(go, c);
			});
			return c;
		}

		private static Component LevelPopup() => Popup<LevelPopupController>("LevelPopup", (go, c) =>
		{
			var places = Enumerable.Range(1, 3).Select(n =>
			{
				var place = UI("Products" + n, go.transform, false);
				return new LevelPopupController.ProductPlace
				{
					PlaceTransform = (RectTransform)place.transform,
					ProductImages = Enumerable.Range(0, n).Select(i => Img("Image" + i, place.transform)).ToList(),
					ProductNames = Enumerable.Range(0, n).Select(i => Txt("Name" + i, place.transform)).ToList(),
				};
			}).ToArray();
			Set(c, ("_animalImage", Img("Animal", go.transform)), ("_levelCountText", Txt("Level", go.transform)), ("_productPlaces", places));
		});

		private static Component FedUpPopup() => Popup<PopupController>("FedUpPopup", (go, c) =>
		{
			var timer = UI("Timer", go.transform);
			var time = timer.AddComponent<TimerController>();
			Set(time, ("_timerText", Txt("Text", timer.transform)));
			Set(UI("Countdown", go.transform).AddComponent<AllFedUpTimerController>(), ("_time", time));
		});

		private static Component FullVersionPopup() => Popup<FullVersionPopupController>("FullVersionPopup", (go, c) =>
			Set(c, ("_closeButton", UI("Close", go.transform))));

		/// <summary>The gate: a sum to solve and nine answer buttons, 1 to 9.</summary>
		private static Component ParentalGatePopup() => Popup<ParentalDialogController>("ParentalGatePopup", (go, c) =>
		{
			Set(c, ("_taskLabel", Txt("Task", go.transform)));
			for (var n = 1; n <= 9; n++) Set(UI("Answer" + n, go.transform).AddComponent<ParentalDialogButton>(), ("_taskResult", n));
		});

		// ---------- the MainMenu scene ----------
		/// <summary>Tiles in the carousel in the given order, 400 units apart.</summary>
		public static void Build(IList<AnimalSettings> animals)
		{
			var canvas = UI("Canvas");
			canvas.AddComponent<MainMenuNavigationController>();

			var popups = UI("Popups", canvas.transform);
			popups.AddComponent<Button>();
			var container = popups.AddComponent<PopupContainer>();
			container.Shadow = Img("Shadow", popups.transform, false);
			Set(canvas.AddComponent<PopupInitializer>(), ("_popupContainer", container));

			var play = UI("Play", canvas.transform);
			play.AddComponent<Image>();
			Set(play.AddComponent<PlayButton>(), ("_flashColor", Color.gray), ("_flashSpeed", 1f));

			var carousel = UI("Carousel", canvas.transform);
			var scroll = carousel.AddComponent<ScrollRect>();
			var content = UI("Content", carousel.transform);
			scroll.content = (RectTransform)content.transform;
			content.AddComponent<AnimalSelectionSorter>();
			for (var i = 0; i < animals.Count; i++) Tile(animals[i], content.transform, i * 400f);
			Set(carousel.AddComponent<ScrollSnap>(), ("springTime", 1f));

			var swap = UI("Swap", canvas.transform);
			Set(UI("Next", swap.transform).AddComponent<SwapAnimal>(), ("dirrection", SwapAnimal.SwapDirrection.Next), ("speed", 20f));
			Set(UI("Prev", swap.transform).AddComponent<SwapAnimal>(), ("dirrection", SwapAnimal.SwapDirrection.Prev), ("speed", 20f));

			var shop = UI("FullVersion", canvas.transform);
			shop.AddComponent<Button>();
			shop.AddComponent<FullVersionButtonController>();
			var info = ScriptableObject.CreateInstance<PopupInfo>();
			info.Popup = FullVersionPrefab.transform;
			Set(shop.AddComponent<PopupNavigationButton>(), ("_popupInfo", info), ("_useParentalGate", true));
			Set(UI("YouTube", canvas.transform).AddComponent<YouTubeButton>(), ("_urlRu", "https://video.example/ru"), ("_urlEn", "https://video.example/en"));

			var settings = UI("Settings", canvas.transform);
			var sound = settings.AddComponent<MusicSoundSwitch>();
			sound.SettingsPopup = UI("SettingsPopup", settings.transform, false);
			sound.SwapButtons = swap;
			sound.MusicOn = MakeSprite(); sound.MusicOff = MakeSprite(); sound.SoundOn = MakeSprite(); sound.SoundOff = MakeSprite();
			sound.MusicButton = UI("Music", sound.SettingsPopup.transform).AddComponent<Button>();
			sound.MusicImage = sound.MusicButton.gameObject.AddComponent<Image>();
			sound.SoundButton = UI("Sound", sound.SettingsPopup.transform).AddComponent<Button>();
			sound.SoundImage = sound.SoundButton.gameObject.AddComponent<Image>();
			UI("Rate", sound.SettingsPopup.transform).AddComponent<AppRateButton>().LikeGameUrlAndroid = "https://store.example/app";
		}

		private static void Tile(AnimalSettings animal, Transform content, float x)
		{
			var tile = UI(animal.AnimalId, content);
			tile.transform.localPosition = new Vector3(x, 0, 0);
			var button = tile.AddComponent<AnimalButton>();
			var locker = Img("Locker", tile.transform);
			locker.sprite = PremiumLocker;
			var timer = UI("Timer", tile.transform);
			var time = timer.AddComponent<TimerController>();
			Set(time, ("_timerText", Txt("Text", timer.transform)));
			var hunger = UI("Hunger", tile.transform);
			var porridge = Img("Porridge", hunger.transform, false);
			Set(button, ("_animalInfo", animal), ("_locker", locker.gameObject), ("_shadow", UI("Shadow", tile.transform)),
				("_simpleLockerSprite", SimpleLocker), ("_imageLockerRenderer", locker), ("_time", time), ("_hunberBubble", hunger),
				("_porridgeBubble", porridge), ("_pieBubble", Img("Pie", hunger.transform, false)), ("_porridgeSprite", Img("Fill", porridge.transform)));
		}

		// ---------- looking at the built objects ----------
		public static AnimalButton Tile(string id) => UnityEngine.Object.FindObjectsOfType<AnimalButton>().First(b => b.AnimalId == id);
		public static GameObject Part(AnimalButton tile, string name) => tile.transform.Find(name)?.gameObject ?? tile.transform.Find("Hunger/" + name).gameObject;
		public static T Top<T>() where T : PopupController => PopupContainer.Instance.GetComponentsInChildren<T>().LastOrDefault();
	}
}
