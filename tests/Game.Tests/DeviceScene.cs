// The host's part of the device jobs (language, sound, notifications, device bonus, saved progress):
// what Unity's loader would build from the editor's data. A launch is the objects the splash keeps
// (PorridgeScene.BuildServices, plus the localization controller, the popup manager with the bonus
// and full-version popups, progress sync, the launch counter and what a test adds), a frame, then a
// minimal MainMenu scene: the popup container, the navigation, the language buttons, flag and
// localized texts, a button with its sound, the sound switches and what a test adds.
using System;
using System.Linq;
using Project.Views;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Game.Tests
{
	public static class DeviceScene
	{
		public const string Menu = "MainMenu";
		public static readonly Sprite EnFlag = NewSprite(), RuFlag = NewSprite(), On = NewSprite(), Off = NewSprite();

		public sealed class MenuObjects
		{
			public Text Name, NextName;
			public Image Flag;
			public Button English, Tap;
			public MusicSoundSwitch Switch;
		}
		public static MenuObjects Last;

		private static Sprite NewSprite() => Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f));
		public static T Asset<T>(string name, params (string field, object value)[] fields) where T : ScriptableObject
		{
			var a = ScriptableObject.CreateInstance<T>();
			a.name = name;
			foreach (var (f, v) in fields) Host.SetField(a, f, v);
			return a;
		}
		private static GameObject UI(string name, Transform parent)
		{
			var go = new GameObject(name);
			go.AddComponent<RectTransform>();
			if (parent != null) go.transform.SetParent(parent, false);
			return go;
		}
		private static Text Label(string key, Transform parent)
		{
			var text = UI(key, parent).AddComponent<Text>();
			text.text = key;
			text.gameObject.AddComponent<TextUiLocalization>();
			return text;
		}
		private static T Popup<T>(string name, Action<GameObject, T> build) where T : PopupController
		{
			T c = null;
			Host.Prefab(name, go => { go.AddComponent<RectTransform>(); c = go.AddComponent<T>(); build(go, c); });
			return c;
		}

		/// <summary>A launch; kept and menu add objects to the splash's kept objects and to the menu scene.</summary>
		public static void Launch(Action kept = null, Action<Transform> menu = null)
		{
			MainMenuScene.ForgetStatics();
			PorridgeScene.BuildServices();
			Host.Build(() =>
			{
				new GameObject("LocalizationController").AddComponent<Project.Controllers.LocalizationController>();
				new GameObject("ProgressSync").AddComponent<ProgressSync>();
				new GameObject("Stats").AddComponent<StatsController>();
				var bonus = Popup<BonusAnimalPopupController>("BonusAnimalPopup", (go, c) =>
				{
					Host.SetField(c, "_animalImage", UI("Animal", go.transform).AddComponent<Image>());
					Host.SetField(c, "_text", UI("Text", go.transform).AddComponent<Text>());
					Host.GetField<Text>(c, "_text").text = "A gift for {0} owners!";
				});
				var full = Popup<FullVersionPopupController>("FullVersionPopup", (go, c) => Host.SetField(c, "_closeButton", UI("Close", go.transform)));
				var infos = ScriptableObject.CreateInstance<PopupInfos>();
				infos.PopupDatas = new[] { Data(PopupManager.TPopupType.BonusAnimal, bonus), Data(PopupManager.TPopupType.FullVersion, full) };
				new GameObject("PopupManager").AddComponent<PopupManager>().PopupInfos = infos;
				kept?.Invoke();
			});
			Host.Step();
			Host.RegisterScene(Menu, () => BuildMenu(menu));
			SceneManager.LoadScene(Menu);
			Host.Step();
		}
		private static PopupInfos.PopupData Data(PopupManager.TPopupType type, Component popup) =>
			new PopupInfos.PopupData { Type = type, PopupRect = (RectTransform)popup.transform };

		private static void BuildMenu(Action<Transform> extra)
		{
			var o = Last = new MenuObjects();
			var canvas = UI("Canvas", null).transform;
			canvas.gameObject.AddComponent<MainMenuNavigationController>();
			var popups = UI("Popups", canvas);
			popups.AddComponent<Button>();
			var container = popups.AddComponent<PopupContainer>();
			container.Shadow = UI("Shadow", popups.transform).AddComponent<Image>();
			Host.SetField(canvas.gameObject.AddComponent<PopupInitializer>(), "_popupContainer", container);

			o.Name = Label("LANGUAGE_NAME", canvas);
			o.NextName = Label("NEXT_LANGUAGE_NAME", canvas);
			var language = UI("Language", canvas).AddComponent<ChangeLanguage>();
			language.LanguageIcon = o.Flag = UI("Flag", language.transform).AddComponent<Image>();
			language.IconsInfo = Asset<LocalizationIconsInfo>("Icons", ("IcosInfos", new[] {
				new LocalizationIconsInfo.IconInfo { LanguageCode = "en", FlagSprite = EnFlag }, new LocalizationIconsInfo.IconInfo { LanguageCode = "ru", FlagSprite = RuFlag } }));
			Button LanguageButton(string code)
			{
				var b = UI(code, language.transform).AddComponent<Button>();
				Host.SetField(b.gameObject.AddComponent<ChangeLanguageButton>(), "_languageCode", code);
				return b;
			}
			o.English = LanguageButton("en");
			LanguageButton("ru");

			o.Tap = UI("Tap", canvas).AddComponent<Button>();
			var sounds = o.Tap.gameObject.AddComponent<ButtonSounds>();
			sounds.ActionName = "tap";
			o.Tap.onClick.AddListener(() => Host.Call(sounds, "OnClick"));

			o.Switch = UI("Settings", canvas).AddComponent<MusicSoundSwitch>();
			var s = o.Switch;
			s.SettingsPopup = UI("SettingsPopup", s.transform);
			s.SwapButtons = UI("Swap", canvas);
			s.MusicOn = s.SoundOn = On;
			s.MusicOff = s.SoundOff = Off;
			s.MusicButton = UI("Music", s.SettingsPopup.transform).AddComponent<Button>();
			s.MusicImage = s.MusicButton.gameObject.AddComponent<Image>();
			s.SoundButton = UI("Sound", s.SettingsPopup.transform).AddComponent<Button>();
			s.SoundImage = s.SoundButton.gameObject.AddComponent<Image>();
			extra?.Invoke(canvas);
		}

		/// <summary>The popups now in the container.</summary>
		public static T[] Shown<T>() where T : PopupController => PopupContainer.Instance.GetComponentsInChildren<T>();

		/// <summary>Blank sound clips, as the game's Resources/Sounds folder holds them (5-digit id, optional _lang).</summary>
		public static void RegisterClips(params (string name, float seconds)[] clips)
		{
			foreach (var (name, seconds) in clips) Host.RegisterResource("Sounds/" + name, AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false));
		}

		public static SceneActionSounds Action(string name, int[] sfx, int[] voice) =>
			new SceneActionSounds { ActionName = name, Sfx = sfx, VoiceIds = voice, SfxVoice = new int[0] };
		public static SceneSoundInfo Sounds(string scene, int[] music, int[] voiceIdle, float idle, params SceneActionSounds[] actions) =>
			Asset<SceneSoundInfo>(scene, ("MusicInScene", music), ("voiceIdle", voiceIdle), ("sfxIdle", new int[0]), ("Actions", actions), ("Timer", idle));

		public static NotificationConfig Reminders(params NotificationDesc[] list) => Asset<NotificationConfig>("NotificationConfig", ("_notifications", list.ToList()));

		public static DeviceBonus.DeviceInfo Device(string id, string name) => new DeviceBonus.DeviceInfo { DeviceId = id, DeviceName = name };
	}
}
