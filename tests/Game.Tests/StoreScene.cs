// The host's part of the store and ads job: what Unity's loader would build from the editor's data.
// The kept objects of PorridgeScene (settings, sound, purchases, ads), plus those the start scene
// keeps for the menu: the parental gate, the popup manager with its popup prefabs (parental gate,
// shop with buy, price and restore, premium animal) and the banner controller (bottom banner on the
// MainMenu scene). The MainMenu scene: navigation, popup container and a panel that makes room for
// the banner. The "IAPs" asset is the data file 002_Core/Resources/IAPs.json.
using System.Collections.Generic;
using System.Reflection;
using Project.Dialogs;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Tests
{
	public static class StoreScene
	{
		public const string Menu = "MainMenu", Placement = "main_menu";
		public const float PanelY = 0f, PanelBannerY = 120f;
		public static RectTransform Panel;

		private static GameObject UI(string name, Transform parent = null)
		{
			var go = new GameObject(name);
			go.AddComponent<RectTransform>();
			if (parent != null) go.transform.SetParent(parent, false);
			return go;
		}

		private static RectTransform Popup<T>(string name, System.Action<GameObject, T> build = null) where T : PopupController
		{
			RectTransform rect = null;
			Host.Prefab(name, go =>
			{
				rect = go.AddComponent<RectTransform>();
				var c = go.AddComponent<T>();
				c.AppearSoundId = c.CloseSoundId = "";
				build?.Invoke(go, c);
			});
			return rect;
		}

		private static PopupInfos.PopupData Data(PopupManager.TPopupType type, RectTransform rect) => new PopupInfos.PopupData { Type = type, PopupRect = rect };

		/// <summary>PorridgeScene's kept objects and the menu's kept objects; the menu scenes registered.</summary>
		public static void BuildServices()
		{
			PorridgeScene.BuildServices();
			foreach (var f in new[] { "_activated", "_fetched" }) typeof(RemoteConfig).GetField(f, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
			typeof(FeedGameplayContext).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			var fullVersion = IAPSettings.Instance.GetIAPByName("FullVersion");
			var infos = ScriptableObject.CreateInstance<PopupInfos>();
			infos.PopupDatas = new[]
			{
				Data(PopupManager.TPopupType.ParentalGate, Popup<ParentalDialogController>("ParentalGatePopup",
					(go, c) => Host.SetField(c, "_taskLabel", UI("Task", go.transform).AddComponent<Text>()))),
				Data(PopupManager.TPopupType.FullVersion, Popup<FullVersionPopupController>("FullVersionPopup", (go, c) =>
				{
					Host.SetField(c, "_closeButton", UI("Close", go.transform));
					var buy = UI("Buy", go.transform);
					Host.SetField(buy.AddComponent<IAPBuyItem>(), "_product", fullVersion);
					var price = UI("Price", buy.transform);
					price.AddComponent<Text>();
					price.AddComponent<LocalizedPrice>().Info = fullVersion;
					UI("Restore", go.transform).AddComponent<IAPRestoreButton>();
				})),
				Data(PopupManager.TPopupType.PremiumAnimal, Popup<RewardPopupController>("PremiumAnimalPopup")),
				Data(PopupManager.TPopupType.Noads, Popup<PopupController>("NoAdsPopup")),
			};
			Host.Build(() =>
			{
				new GameObject("ParentalGateManager").AddComponent<ParentalGateManager>();
				new GameObject("PopupManager").AddComponent<PopupManager>().PopupInfos = infos;
				var banners = new GameObject("BannerAdsController").AddComponent<BannerAdsController>();
				Host.SetField(banners, "_bottomBannersScenes", new List<BannerSceneInfo> { new BannerSceneInfo { SceneName = Menu, Placement = Placement } });
				Host.SetField(banners, "_topBannersScenes", new List<BannerSceneInfo>());
			});
			Host.RegisterScene(Menu, BuildMenu);
			Host.RegisterScene("LevelLoader");
			Host.RegisterScene("Feeding");
		}

		/// <summary>The MainMenu scene: navigation, the popup container with its shadow, and the panel
		/// above the bottom banner.</summary>
		public static void BuildMenu()
		{
			new GameObject("Navigation").AddComponent<MainMenuNavigationController>();
			var canvas = UI("Canvas");
			var container = UI("PopupContainer", canvas.transform);
			container.AddComponent<Button>();
			var shadow = UI("Shadow", container.transform).AddComponent<Image>();
			var popups = container.AddComponent<PopupContainer>();
			popups.Shadow = shadow;
			Host.SetField(canvas.AddComponent<PopupInitializer>(), "_popupContainer", popups);
			var panel = UI("BottomPanel", canvas.transform);
			Panel = (RectTransform)panel.transform;
			Panel.anchoredPosition = new Vector2(0, PanelY);
			Host.SetField(panel.AddComponent<BannerAdsLayout>(), "_yPosition", PanelBannerY);
		}
	}
}
