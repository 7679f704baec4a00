// The host's part of the "MainMenu" scene, as Unity's loader would build it from the editor's data:
// navigation, the popup container, the play button, the carousel with one tile per animal of the
// settings asset, the swap arrows, the shop and YouTube buttons, the settings (sound and music
// switches, rate, the consent button), the language switch with its flag and localized names, and
// the bottom panel that makes room for the banner.
using System.Linq;
using Project.Views;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	/// <summary>
	/// Build reads the settings instance and PopupManager.Instance's popup infos, so the kept
	/// objects must exist before it runs.
	/// </summary>
	public static class MainMenuScene
	{
		/// <summary>
		/// The bottom panel starts at PanelY, 0. PanelBannerY, 120, is the y position handed to its
		/// banner layout.
		/// </summary>
		public const float PanelY = 0f, PanelBannerY = 120f;

		public static void Build()
		{
			var canvas = Make.UI("Canvas");
			canvas.AddComponent<MainMenuNavigationController>();

			var popups = Make.UI("Popups", canvas.transform);
			// The popup object also carries a Button. The shadow starts hidden, and the
			// initializer on the canvas gets the container.
			popups.AddComponent<Button>();
			var container = popups.AddComponent<PopupContainer>();
			container.Shadow = Make.Img("Shadow", popups.transform, false);
			Make.Set(canvas.AddComponent<PopupInitializer>(), ("_popupContainer", container));

			var play = Make.UI("Play", canvas.transform);
			play.AddComponent<Image>();
			Make.Set(play.AddComponent<PlayButton>(), ("_flashColor", Color.gray), ("_flashSpeed", 1f));

			var carousel = Make.UI("Carousel", canvas.transform);
			var scroll = carousel.AddComponent<ScrollRect>();
			var content = Make.UI("Content", carousel.transform);
			scroll.content = (RectTransform)content.transform;
			content.AddComponent<AnimalSelectionSorter>();
			var animals = GameplaySettings.Instance.feedGameplaySettings.animals;
			// Places the tiles 400 apart in the order of the settings' animals; with four animals,
			// x = 0, 400, 800 and 1200.
			for (var i = 0; i < animals.Count; i++) Tile(animals[i], content.transform, i * 400f);
			// The snap is added only after the tiles exist.
			Make.Set(carousel.AddComponent<ScrollSnap>(), ("springTime", 1f));

			var swap = Make.UI("Swap", canvas.transform);
			// The Next and Prev arrows both move at speed 20. Their Swap parent is also handed to
			// the settings switch.
			Make.Set(Make.UI("Next", swap.transform).AddComponent<SwapAnimal>(), ("dirrection", SwapAnimal.SwapDirrection.Next), ("speed", 20f));
			Make.Set(Make.UI("Prev", swap.transform).AddComponent<SwapAnimal>(), ("dirrection", SwapAnimal.SwapDirrection.Prev), ("speed", 20f));

			var shop = Make.UI("FullVersion", canvas.transform);
			shop.AddComponent<Button>();
			shop.AddComponent<FullVersionButtonController>();
			var info = ScriptableObject.CreateInstance<PopupInfo>();
			// First throws if Kept's popups have no FullVersion entry. The shop opens that popup
			// behind the parental gate.
			info.Popup = PopupManager.Instance.PopupInfos.PopupDatas.First(d => d.Type == PopupManager.TPopupType.FullVersion).PopupRect;
			Make.Set(shop.AddComponent<PopupNavigationButton>(), ("_popupInfo", info), ("_useParentalGate", true));
			Make.Set(Make.UI("YouTube", canvas.transform).AddComponent<YouTubeButton>(), ("_urlRu", "https://video.example/ru"), ("_urlEn", "https://video.example/en"));

			var settings = Make.UI("Settings", canvas.transform);
			var open = settings.AddComponent<Button>();
			// The settings button carries both a tap sound and the switch, and its click is bound
			// to each.
			var tap = settings.AddComponent<ButtonSounds>();
			tap.ActionName = "tap";
			var sound = settings.AddComponent<MusicSoundSwitch>();
			// The button's bindings made in the editor.
			Host.Bind(open.onClick, tap, "OnClick");
			Host.Bind(open.onClick, sound, "OpenSettings");
			sound.SettingsPopup = Make.UI("SettingsPopup", settings.transform, false);
			sound.SwapButtons = swap;
			// Music and sound share one on sprite and one off sprite.
			sound.MusicOn = sound.SoundOn = Make.Blank();
			sound.MusicOff = sound.SoundOff = Make.Blank();
			sound.MusicButton = Make.UI("Music", sound.SettingsPopup.transform).AddComponent<Button>();
			sound.MusicImage = sound.MusicButton.gameObject.AddComponent<Image>();
			sound.SoundButton = Make.UI("Sound", sound.SettingsPopup.transform).AddComponent<Button>();
			sound.SoundImage = sound.SoundButton.gameObject.AddComponent<Image>();
			var rate = Make.UI("Rate", sound.SettingsPopup.transform).AddComponent<AppRateButton>();
			rate.LikeGameUrlAndroid = "https://store.example/app";
			Host.Bind(rate.gameObject.AddComponent<Button>().onClick, rate, "OnClick");
			var consent = Make.UI("ConsentStatus", sound.SettingsPopup.transform);
			var change = Make.UI("ConsentButton", consent.transform);
			// The consent button's click calls Change on the ConsentStatus, which keeps that
			// button as its default.
			Host.Bind(change.AddComponent<Button>().onClick, Make.Set(consent.AddComponent<RalroLix.ConsentStatus>(), ("_consentDefault", change)), "Change");

			// Each text starts with its key as its content and gets a localization component.
			foreach (var key in new[] { "LANGUAGE_NAME", "NEXT_LANGUAGE_NAME" }) Make.Txt(key, canvas.transform, key).gameObject.AddComponent<TextUiLocalization>();
			var language = Make.UI("Language", canvas.transform).AddComponent<ChangeLanguage>();
			language.LanguageIcon = Make.Img("Flag", language.transform);
			// Creates flags for en and ru, each a blank sprite, followed by one button for each
			// code.
			language.IconsInfo = Make.Asset<LocalizationIconsInfo>("Icons", ("IcosInfos", new[] { "en", "ru" }.Select(code => new LocalizationIconsInfo.IconInfo { LanguageCode = code, FlagSprite = Make.Blank() }).ToArray()));
			foreach (var code in new[] { "en", "ru" })
			{
				var button = Make.UI(code, language.transform);
				button.AddComponent<Button>();
				Make.Set(button.AddComponent<ChangeLanguageButton>(), ("_languageCode", code));
			}

			var panel = Make.UI("BottomPanel", canvas.transform);
			((RectTransform)panel.transform).anchoredPosition = new Vector2(0, PanelY);
			Make.Set(panel.AddComponent<BannerAdsLayout>(), ("_yPosition", PanelBannerY));
		}

		/// <summary>An animal's tile: the locker, the shadow, the rest timer and the hunger bubble with porridge or pie.</summary>
		private static void Tile(AnimalSettings animal, Transform content, float x)
		{
			// Each tile is named after its animal's id and placed at x inside the carousel
			// content.
			var tile = Make.UI(animal.AnimalId, content);
			tile.transform.localPosition = new Vector3(x, 0, 0);
			var button = tile.AddComponent<AnimalButton>();
			var locker = Make.Img("Locker", tile.transform);
			locker.sprite = Make.Blank();
			var timer = Make.UI("Timer", tile.transform);
			var time = Make.Set(timer.AddComponent<TimerController>(), ("_timerText", Make.Txt("Text", timer.transform)));
			var hunger = Make.UI("Hunger", tile.transform);
			// The porridge and pie bubbles start hidden. The porridge bubble holds a Fill image,
			// which is given as the porridge sprite.
			var porridge = Make.Img("Porridge", hunger.transform, false);
			// The locker image serves both as the locker object and as its image renderer.
			Make.Set(button, ("_animalInfo", animal), ("_locker", locker.gameObject), ("_shadow", Make.UI("Shadow", tile.transform)),
				("_simpleLockerSprite", Make.Blank()), ("_imageLockerRenderer", locker), ("_time", time), ("_hunberBubble", hunger),
				("_porridgeBubble", porridge), ("_pieBubble", Make.Img("Pie", hunger.transform, false)), ("_porridgeSprite", Make.Img("Fill", porridge.transform)));
		}
	}
}
