using Player;
using RalroLix;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>The user's moves on the consent panel, which Player.Scenes.BuildConsent builds
	/// (the Player starts there), and on the menu's parental gate.</summary>
	public static class ConsentScene
	{
		/// <summary>The game started as the Player starts it, at the consent scene.</summary>
		public static ConsentPanel StartGame()
		{
			SceneManager.LoadScene(Scenes.Consent);
			Host.Step();
			return Panel();
		}

		public static ConsentPanel Panel() => UnityEngine.Object.FindObjectOfType<ConsentInitializer>().GetComponentInChildren<ConsentPanel>(true);

		public static T Part<T>(ConsentPanel panel, string field) => Host.GetField<T>(panel, field);

		public static void Click(ConsentPanel panel, string button) => Part<Button>(panel, button).OnPointerClick(null);

		/// <summary>Waits until the button shows, then clicks it.</summary>
		public static void ClickWhenShown(ConsentPanel panel, string button)
		{
			Assert.True(Host.RunUntil(() => Part<Button>(panel, button).gameObject.activeInHierarchy, 3f));
			Click(panel, button);
		}

		/// <summary>Drags the year list until the year sits in the middle, lets go, and presses the age
		/// stage's button.</summary>
		public static void PickYear(ConsentPanel panel, int year)
		{
			Host.Step();
			var snap = panel.GetComponentInChildren<ConsentScrollSnap>();
			var content = snap.GetComponent<ScrollRect>().content;
			snap.OnBeginDrag(null);
			content.anchoredPosition = new Vector2(0, -((RectTransform)content.Find("year " + year)).anchoredPosition.y);
			snap.OnEndDrag(null);
			Host.Step();
			HostTest.Press(panel, "StageAge/SelectAge");
		}

		/// <summary>An EU player, once the panel shows, picks the year, agrees and closes the thanks.</summary>
		public static void AgreeAsAdult(ConsentPanel panel, int year = 1990)
		{
			Host.RunUntil(() => panel.gameObject.activeInHierarchy, 5f);
			PickYear(panel, year);
			Click(panel, "_agreeButton");
			Click(panel, "_closeButton");
		}

		/// <summary>A grown-up answers the parental gate's sum.</summary>
		public static void PassGate()
		{
			var (gate, answer) = HostTest.Gate();
			HostTest.Press(gate, "Answer" + answer);
		}
	}
}
