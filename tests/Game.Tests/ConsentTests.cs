/*
 * Drives the game's consent flow against a local geo server. Each test sets the country the server
 * reports, starts the game, and steps the host until the consent panel or a scene appears. It then
 * clicks through the panel's private stages and buttons. Finally it checks four things: the stored
 * consent state, the scene reached, the analytics and ads switches, and the ordered list of
 * consent reports the server received. Every wait is a RunUntil with a timeout, so a flow that
 * stalls fails its assertion instead of hanging.
 */
using System;
using AppodealAds.Unity.Api;
using Firebase.Analytics;
using Player;
using Project.Dialogs;
using RalroLix;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.ConsentScene;

namespace Game.Tests
{
	public class ConsentTests : ServedTest
	{
		/// <summary>
		/// Open is the report sent when the panel is shown and Yes the report of an agreement. A
		/// player who never sees the panel sends only Yes.
		/// </summary>
		private const string Open = "/consent/open?project=animal-feeding", Yes = "/consent/consent?project=animal-feeding&answer=YES";

		/// <summary>
		/// Read afresh on every call, so RunUntil predicates see the scene change as soon as it
		/// happens.
		/// </summary>
		private static string Scene => SceneManager.GetActiveScene().name;
		/// <summary>
		/// Reports reach the server asynchronously, so tests wait up to 5 seconds for at least
		/// count of them before comparing the list.
		/// </summary>
		private bool Reported(int count) => Host.RunUntil(() => _server.Geo.ConsentReports.Count >= count, 5f);

		/// <summary>
		/// Steps until scene is active and tells whether the panel was active on any frame on the
		/// way. The flag is OR-ed each frame because the panel can show and hide before the scene
		/// changes. The bool test on panel guards against a destroyed Unity object.
		/// </summary>
		private static bool PanelShownUntil(ConsentPanel panel, string scene)
		{
			var shown = false;
			Assert.True(Host.RunUntil(() => { shown |= panel && panel.gameObject.activeSelf; return Scene == scene; }, 5f));
			return shown;
		}

		[Fact]
		public void EuPlayerPicksAnAdultYearAndAgrees()
		{
			_server.Geo.Country = "DE";
			FirebaseAnalytics.SetAnalyticsCollectionEnabled(false); // so the answer is seen to turn it on
			var panel = StartGame();

			Assert.True(Host.RunUntil(() => panel.gameObject.activeInHierarchy, 5f));
			Assert.True(Part<GameObject>(panel, "_stageAge").activeSelf);
			Assert.Equal("What year were you born?", Part<Text>(panel, "_headerText").text);
			// 1990 makes the player an adult, so the age stage gives way to the agreement stage,
			// _stage1.
			PickYear(panel, 1990);
			Assert.True(Part<GameObject>(panel, "_stage1").activeSelf);
			Assert.Equal("Before you play", Part<Text>(panel, "_headerText").text);
			Assert.StartsWith("This game is made for young children.", Part<Text>(panel, "_agreementText").text);

			Click(panel, "_agreeButton");
			Assert.Equal("Thank you! You can change your answer at any time in the settings of the game or of Android.", Part<Text>(panel, "_finalText").text);
			Click(panel, "_closeButton");
			// One step lets the close take effect before the state, year and scene are read.
			Host.Step();

			Assert.Equal(ConsentState.APPROVED, Consent.GetConsentState());
			Assert.Equal(1990, Consent.GetPlayerYear());
			Assert.True(FirebaseAnalytics.CollectionEnabled);
			Assert.Equal(Scenes.Splash, Scene);
			// Two reports in this order: Open when the panel showed, then Yes for the agreement.
			Assert.True(Reported(2));
			Assert.Equal(new[] { Open, Yes }, _server.Geo.ConsentReports);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void EuPlayerAgedThirteenIsDeclinedWithoutBeingAsked()
		{
			_server.Geo.Country = "FR";
			var panel = StartGame();
			Assert.True(Host.RunUntil(() => panel.gameObject.activeInHierarchy, 5f));

			// A player who is 13 this year is rejected at once: the agreement stage never shows,
			// and the second report answers NO.
			PickYear(panel, DateTime.Now.Year - 13);
			Host.Step();

			Assert.Equal(ConsentState.REJECTED, Consent.GetConsentState());
			Assert.Equal(Scenes.Splash, Scene);
			Assert.True(Reported(2));
			Assert.Equal("/consent/consent?project=animal-feeding&answer=NO", _server.Geo.ConsentReports[1]);
		}

		[Fact]
		public void EuPlayerWhoDeclinesIsNotLoggedAfterTheAnswer()
		{
			_server.Geo.Country = "SE";
			var panel = StartGame();
			Assert.True(Host.RunUntil(() => panel.gameObject.activeInHierarchy, 5f));
			// The screen_view proves logging worked before the answer. Logged is cleared after
			// closing, so only calls made after the decline are checked.
			Assert.Contains(FirebaseAnalytics.Logged, e => e.Name == "screen_view");

			PickYear(panel, 1990);
			Click(panel, "_disagreeButton");
			// Disagreeing leads to the privacy stage, whose buttons ClickWhenShown waits for
			// before clicking.
			ClickWhenShown(panel, "_unityPrivacyButton");
			ClickWhenShown(panel, "_unityNextButton");
			Click(panel, "_closeButton");
			Host.Step();
			FirebaseAnalytics.Logged.Clear();
			AnalyticsManager.Instance.LogScreen("main_menu");
			AnalyticsManager.Instance.LogEvent("main_menu:select_animal:cow");

			Assert.Equal(ConsentState.REJECTED, Consent.GetConsentState());
			Assert.Empty(FirebaseAnalytics.Logged);
			Assert.True(AdsManager.Instance.ShowAds(Core.Services.AdsType.Intersitial)); // the decline starts the ads too
		}

		/// <summary>
		/// GR and GB both count as EU here: the panel shows, and the state stays UNKNOWN while it
		/// waits for an answer.
		/// </summary>
		[Theory]
		[InlineData("GR"), InlineData("GB")]
		public void PlayerInGreeceOrTheUkIsAskedOnThePanel(string country)
		{
			_server.Geo.Country = country;
			var panel = StartGame();

			Assert.True(Host.RunUntil(() => panel.gameObject.activeInHierarchy, 5f));
			Assert.True(ConsentInitializer.PlayerInEU);
			Assert.Equal(ConsentState.UNKNOWN, Consent.GetConsentState());
			Assert.Equal(Scenes.Consent, Scene);
		}

		[Fact]
		public void PlayerOutsideEuAgreesWithoutThePanelAndTheMenuReadsRemoteConfig()
		{
			_server.Geo.Country = "US";
			// Server values for the menu: the YouTube button stays hidden, and the parental gate
			// calls back at once without asking.
			Firebase.RemoteConfig.FirebaseRemoteConfig.ServerValues["parent_control"] = false;
			Firebase.RemoteConfig.FirebaseRemoteConfig.ServerValues["YoutubeButton"] = false;
			var panel = StartGame();

			// Outside the EU the splash is reached without the panel ever showing, yet the state
			// is APPROVED.
			Assert.False(PanelShownUntil(panel, Scenes.Splash));
			Assert.Equal(ConsentState.APPROVED, Consent.GetConsentState());
			Assert.True(ConsentInitializer.PlayerInUSA);
			// Unlike the EU agreement, this approval leaves analytics collection off.
			Assert.False(FirebaseAnalytics.CollectionEnabled);
			Assert.True(Reported(1));
			// Only Yes, since no panel opened.
			Assert.Equal(new[] { Yes }, _server.Geo.ConsentReports);

			Assert.True(Host.RunUntil(() => Scene == Scenes.MainMenu, 10f));
			Host.Step();
			Assert.Equal(new[] { (Appodeal.BANNER_BOTTOM, (string)null) }, Appodeal.Shown); // the menu's banner, from the start
			Assert.False(GameObject.Find("Canvas").transform.Find("YouTube").gameObject.activeSelf);
			var passed = false;
			ParentalGateManager.Show(() => passed = true);
			Assert.True(passed);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void LaterLaunchReusesTheKeptAnswerWithoutThePanel()
		{
			_server.Geo.Country = "DE";
			AgreeAsAdult(StartGame());
			Assert.True(Reported(2));

			// Relaunch resets statics but keeps saved data. The second start reuses the saved
			// answer, adds a third report Yes and no second Open.
			Relaunch();
			var panel = StartGame();

			Assert.False(PanelShownUntil(panel, Scenes.Splash));
			Assert.Equal(ConsentState.APPROVED, Consent.GetConsentState());
			Assert.True(Reported(3));
			Assert.Equal(new[] { Open, Yes, Yes }, _server.Geo.ConsentReports);
		}

		[Fact]
		public void SecondLaunchInTheSameRunLoadsTheSubsequentScene()
		{
			_server.Geo.Country = "DE";
			AgreeAsAdult(StartGame());
			Assert.True(Reported(2));
			Assert.True(Host.RunUntil(() => Scene == Scenes.MainMenu, 10f));

			// Starting again in the same run goes straight to the main menu with no panel. A
			// second of frames shows that no further report is sent, so the count stays at 2.
			Assert.False(PanelShownUntil(StartGame(), Scenes.MainMenu));

			Assert.Equal(ConsentState.APPROVED, Consent.GetConsentState());
			Host.RunFor(1f);
			Assert.Equal(2, _server.Geo.ConsentReports.Count);
		}

		[Fact]
		public void ConsentButtonInSettingsReopensThePanelToChangeTheAnswer()
		{
			// BR is outside the EU, so the game agrees on its own and reaches the menu. Settings
			// is reached through the parental gate, which PassGate answers.
			_server.Geo.Country = "BR";
			StartGame();
			Assert.True(Host.RunUntil(() => Scene == Scenes.MainMenu, 10f));
			Press(GameObject.Find("Canvas").transform, "Settings");
			PassGate();
			Host.Step();
			Assert.True(GameObject.Find("ConsentButton").activeSelf);
			AnalyticsManager.Instance.LogScreen("main_menu");
			Assert.Equal("screen_view", FirebaseAnalytics.Logged[^1].Name);

			Press(UnityEngine.Object.FindObjectOfType<ConsentStatus>(), "ConsentButton");
			Host.Step();
			var panel = Panel();
			Assert.True(Host.RunUntil(() => panel.gameObject.activeInHierarchy, 5f));
			// Reopened from settings, the panel starts at the privacy stage and skips the age and
			// agreement stages.
			Assert.True(Part<GameObject>(panel, "_stageUnity").activeSelf);
			Assert.False(Part<GameObject>(panel, "_stage1").activeSelf);

			ClickWhenShown(panel, "_unityPrivacyButton");
			ClickWhenShown(panel, "_unityNextButton");
			Click(panel, "_closeButton");
			Host.Step();

			// Closing from the privacy stage rejects but leaves the game in the main menu, and
			// later screens and events are no longer logged.
			Assert.Equal(ConsentState.REJECTED, Consent.GetConsentState());
			Assert.Equal(Scenes.MainMenu, Scene);
			FirebaseAnalytics.Logged.Clear();
			AnalyticsManager.Instance.LogScreen("main_menu");
			AnalyticsManager.Instance.LogEvent("main_menu:select_animal:cow");
			Assert.Empty(FirebaseAnalytics.Logged);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void WithTheGeoServiceDownInternetCheckerLetsTheGameGoOn()
		{
			_server.Geo.Country = "US";
			// With the geo service down, the state stays UNKNOWN for over 12 seconds while
			// InternetChecker waits. Once the service returns, approval follows within 30 seconds,
			// and both the checker and the initializer are destroyed.
			_server.Geo.Down = true;
			StartGame();

			Assert.True(Host.RunUntil(() => Scene == Scenes.Splash, 5f));
			Assert.Equal(ConsentState.UNKNOWN, Consent.GetConsentState());
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<InternetChecker>());
			Host.RunFor(12f);
			Assert.Equal(ConsentState.UNKNOWN, Consent.GetConsentState());

			_server.Geo.Down = false;
			Assert.True(Host.RunUntil(() => Consent.GetConsentState() == ConsentState.APPROVED, 30f));
			Host.Step();
			Assert.Null(UnityEngine.Object.FindObjectOfType<InternetChecker>());
			Assert.Null(UnityEngine.Object.FindObjectOfType<ConsentInitializer>());
			Assert.False(FirebaseAnalytics.CollectionEnabled);
			Assert.Equal(Scenes.MainMenu, Scene);
			Assert.Empty(Host.Exceptions);
		}
	}
}
