// The host's part of the scenes: Unity's loader would build these objects from the scene files,
// which are editor data and are not written here. Each builder makes the objects that the game's
// scripts expect and sets their serialized fields before Awake, as the loader does.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static class Scenes
	{
		public const string Consent = "Consent";
		public const string Splash = "Splash";
		public const string MainMenu = "MainMenu", Feeding = "Feeding", FeedingPie = "FeedingPie", Washing = "Washing", LevelLoader = "LevelLoader";
		public const string SplashRequest = "Splash";

		/// <summary>Every scene that the game loads, with its builder, and the resources it loads by path.
		/// The loading scene that SceneLoader shows between scenes holds only art.</summary>
		public static void Register()
		{
			Host.RegisterScene(Consent, () => BuildConsent());
			Host.RegisterScene(Splash, () => BuildSplash());
			Host.RegisterScene(MainMenu, () => MainMenuScene.Build());
			Host.RegisterScene(Feeding, () => FeedingScene.Build());
			Host.RegisterScene(FeedingPie, () => FeedingPieScene.Build());
			Host.RegisterScene(Washing, () => WashingScene.Build());
			Host.RegisterScene(LevelLoader);
			Kept.RegisterResources();
		}

		/// <summary>The consent scene: the services that start from the consent answer (the analytics
		/// manager with Firebase, the ads manager with Appodeal, the Unity Analytics switch, the screen log) and
		/// RalroLix.ConsentInitializer with its panel as a child: texts, agree and decline, the final
		/// text with its close button, the Unity Analytics stage and the year picker (a scroll list
		/// whose content the year generator fills and a vertical layout stacks, and its button). The
		/// buttons that the panel leaves to the editor get the editor's bindings.</summary>
		public static RalroLix.ConsentInitializer BuildConsent()
		{
			ConsentListeners();
			new GameObject("UnityAnalyticsDisabler").AddComponent<UnityAnalyticsDisabler>();
			var screen = new GameObject("ScreenAnalytics").AddComponent<ScreenAnalytics>();
			Host.SetField(screen, "_screenName", "consent");
			Host.SetField(screen, "_category", "consent");

			var consent = new GameObject("ConsentInitializer").AddComponent<RalroLix.ConsentInitializer>();
			var ui = Child(consent.gameObject, "ConsentUI");
			var panel = ui.AddComponent<RalroLix.ConsentPanel>();
			Host.SetField(panel, "_headerText", Label(ui, "Header"));
			Host.SetField(panel, "_top", Child(ui, "Top").AddComponent<RectTransform>());
			Host.SetField(panel, "_ageSceneTitle", "What year were you born?");
			var stage1 = Child(ui, "Stage1");
			Host.SetField(panel, "_stage1", stage1);
			Host.SetField(panel, "_agreementText", Label(Child(stage1, "AgreementContent"), "Agreement"));
			Host.SetField(panel, "_hintText", Label(stage1, "Hint"));
			Host.SetField(panel, "_agreeButton", Press(stage1, "Agree"));
			Host.SetField(panel, "_disagreeButton", Press(stage1, "Disagree"));
			var privacy = Press(stage1, "PrivacyLink");
			Host.SetField(panel, "_privacyLinkButton", privacy);
			Host.SetField(panel, "_privacyLinkText", Label(privacy.gameObject, "Text"));
			var stage2 = Child(ui, "Stage2");
			Host.SetField(panel, "_stage2", stage2);
			Host.SetField(panel, "_finalText", Label(stage2, "Final"));
			Host.SetField(panel, "_closeButton", Press(stage2, "Close"));
			var stageUnity = Child(ui, "StageUnity");
			Host.SetField(panel, "_stageUnity", stageUnity);
			Host.SetField(panel, "_unityText", Label(stageUnity, "Text"));
			var unityPrivacy = Press(stageUnity, "UnityPrivacy");
			Host.Bind(unityPrivacy.onClick, panel, "ClickOnUnityPrivacy");
			Host.SetField(panel, "_unityPrivacyButton", unityPrivacy);
			Host.SetField(panel, "_unityNextButton", Press(stageUnity, "Next"));
			Host.SetField(panel, "_alreadyDisabledUnitySDKText", Label(stageUnity, "AlreadyDisabled"));
			var stageAge = Child(ui, "StageAge");
			Host.SetField(panel, "_stageAge", stageAge);
			var years = Child(stageAge, "Years");
			years.AddComponent<RectTransform>().sizeDelta = new Vector2(600, 900);
			var content = Child(years, "Content");
			years.AddComponent<ScrollRect>().content = content.AddComponent<RectTransform>();
			Host.SetField(content.AddComponent<RalroLix.ConsentYearGenerator>(), "_textObject", Label(content, "Year"));
			content.AddComponent<VerticalLayoutGroup>();
			years.AddComponent<RalroLix.ConsentScrollSnap>();
			Host.Bind(Press(stageAge, "SelectAge").onClick, panel, "SelectAge");
			return consent;
		}

		/// <summary>The managers that hear the consent answer, which this scene gives on every launch, and
		/// keep themselves across scenes: analytics with Firebase, ads with Appodeal.</summary>
		public static void ConsentListeners()
		{
			var analytics = new GameObject("AnalyticsManager");
			var firebase = analytics.AddComponent<FirebaseAnalyticsService>();
			Host.SetField(analytics.AddComponent<AnalyticsManager>(), "_services", new List<AnalyticsService> { firebase });
			var ads = new GameObject("AdsManager");
			var appodeal = Make.Set(ads.AddComponent<AppodealAdsService>(), ("_androidKey", "app-key"));
			Make.Set(ads.AddComponent<AdsManager>(), ("_adsServices", new Core.Services.AdsService[] { appodeal }));
		}

		private static GameObject Child(GameObject parent, string name) => Make.Go(name, parent.transform);
		private static Text Label(GameObject parent, string name) => Child(parent, name).AddComponent<Text>();
		private static Button Press(GameObject parent, string name) => Child(parent, name).AddComponent<Button>();

		/// <summary>The splash scene: the kept objects, AppInitializer with the one permission whose texts
		/// the game holds (storage), a disabled AppLoader that asks for the menu, the progress bar, the
		/// background and the sound manager (inactive until loading).</summary>
		public static AppInitializer BuildSplash()
		{
			var loader = new GameObject("AppLoader").AddComponent<AppLoader>();
			loader.enabled = false;
			Host.SetField(loader, "scenesToPreload", new[] { MainMenu });
			Host.SetField(loader, "requestTitle", SplashRequest);

			var progressBar = new GameObject("ProgressBar");
			progressBar.SetActive(false);
			var slider = progressBar.AddComponent<Slider>();
			var progress = progressBar.AddComponent<UiProgressController>();
			Host.SetField(progress, "_requestTitle", SplashRequest);
			Host.SetField(progress, "_slider", slider);

			var soundManager = Kept.Build();
			soundManager.SetActive(false);
			var bg = new GameObject("Background");

			var app = new GameObject("AppInitializer").AddComponent<AppInitializer>();
			Host.SetField(app, "videoPath", "splash.mp4");
			Host.SetField(app, "videoDelay", 1.5f);
			Host.SetField(app, "staticSplashDelay", 0.5f);
			Host.SetField(app, "targetAppLoader", loader);
			Host.SetField(app, "progressBar", progressBar);
			Host.SetField(app, "soundManager", soundManager);
			Host.SetField(app, "bg", bg);
			Host.SetField(app, "_permissions", new List<PermissionContainer> { new PermissionContainer { Permission = AndroidPermission.WRITE_EXTERNAL_STORAGE,
				Explanation = "PERMISSION_STORAGE_EXPLANATION", Instruction = "PERMISSION_STORAGE_INSTRUCTION" } });
			return app;
		}
	}
}
