using System;
using System.Reflection;
using Player;
using Project.Dialogs;
using RalroLix;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Game.Tests
{
	/// <summary>The host's part for the consent tests. The consent scene itself is built by
	/// Player.Scenes.BuildConsent (the Player starts there); here are the game's statics as a new
	/// process has them, the menu's objects that read the answer and Remote Config, and the user's
	/// moves on the panel.</summary>
	public static class ConsentScene
	{
		/// <summary>The game's statics and the stand-ins' state back to their start, as in a new process.</summary>
		public static void NewProcess()
		{
			foreach (var (type, field, value) in new (Type, string, object)[] {
				(typeof(ConsentInitializer), "_launchCounter", (byte)0), (typeof(ConsentInitializer), "_playerInEU", false),
				(typeof(ConsentInitializer), "_playerInUSA", false), (typeof(ConsentInitializer), "_internetAvaliable", false),
				(typeof(RemoteConfig), "_activated", false), (typeof(RemoteConfig), "_fetched", false), (typeof(RemoteConfig), "defaults", null) })
				type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
			Firebase.Analytics.FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
			Firebase.Analytics.FirebaseAnalytics.Logged.Clear();
			Firebase.RemoteConfig.FirebaseRemoteConfig.ServerValues.Clear();
			UnityEngine.Analytics.DataPrivacy.OptedOut = false;
		}

		/// <summary>Launches at the consent scene; the splash and the menu load empty.</summary>
		public static ConsentPanel Launch()
		{
			Scenes.Register();
			Host.RegisterScene(Scenes.Splash);
			SceneManager.LoadScene(Scenes.Consent);
			Host.Step();
			return Panel();
		}

		public static ConsentPanel Panel() => UnityEngine.Object.FindObjectOfType<ConsentInitializer>().GetComponentInChildren<ConsentPanel>(true);

		public static T Part<T>(ConsentPanel panel, string field) => Host.GetField<T>(panel, field);

		public static void Click(ConsentPanel panel, string button) => Part<Button>(panel, button).OnPointerClick(null);

		/// <summary>Drags the year list until the year sits in the middle, lets go, and presses the age
		/// stage's button (bound in the editor to ConsentPanel.SelectAge).</summary>
		public static void PickYear(ConsentPanel panel, int year)
		{
			Host.Step();
			var snap = panel.GetComponentInChildren<ConsentScrollSnap>();
			var content = snap.GetComponent<ScrollRect>().content;
			snap.OnBeginDrag(null);
			content.anchoredPosition = new Vector2(0, -((RectTransform)content.Find("year " + year)).anchoredPosition.y);
			snap.OnEndDrag(null);
			Host.Step();
			Host.Call(panel, "SelectAge");
		}

		/// <summary>An EU player, once the panel shows, picks the year, agrees and closes the thanks.</summary>
		public static void AgreeAsAdult(ConsentPanel panel, int year = 1990)
		{
			Host.RunUntil(() => panel.gameObject.activeInHierarchy, 5f);
			PickYear(panel, year);
			Click(panel, "_agreeButton");
			Click(panel, "_closeButton");
		}

		/// <summary>The settings' consent button: a ConsentStatus whose button calls Change.</summary>
		public static ConsentStatus BuildConsentButton() => Host.Build(() =>
		{
			var status = new GameObject("ConsentStatus").AddComponent<ConsentStatus>();
			Host.SetField(status, "_consentDefault", new GameObject("ConsentButton"));
			return status;
		});

		/// <summary>The menu's parental gate and YouTube button, which read Remote Config.</summary>
		public static YouTubeButton BuildYouTubeButton() => Host.Build(() =>
		{
			new GameObject("ParentalGateManager").AddComponent<ParentalGateManager>();
			return new GameObject("YouTubeButton").AddComponent<YouTubeButton>();
		});
	}
}
