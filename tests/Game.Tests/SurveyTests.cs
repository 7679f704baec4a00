using System;
using ExperimentSDK;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class SurveyTests : HostTest
	{
		private const string Token = "EXP_AUTH_TOKEN";
		private AdsResult? _result;

		/// <summary>The loading overlays on screen.</summary>
		private static RotatePreloader[] Spinners() => UnityEngine.Object.FindObjectsOfType<RotatePreloader>();

		private void Show() => ExperimentSDKManager.Instance.Show(r => _result = r);

		/// <summary>The survey page as the web view got it, once loaded.</summary>
		private static UniWebView Page()
		{
			UniWebView view = null;
			Assert.True(Host.RunUntil(() => (view = UnityEngine.Object.FindObjectOfType<UniWebView>()) != null && view.Content != null, 30f));
			return view;
		}

		[Fact]
		public void ShownSurveyPostsTheVoteAndCloseCallsBackShown()
		{
			using var server = Servers.StubServer.Start();
			Environment.SetEnvironmentVariable("STUB_URL_MAP", server.UrlMap);
			SurveyScene.Build();
			Assert.True(Host.RunUntil(() => PlayerPrefs.HasKey(Token), 30f));
			Assert.Equal(1, server.Surveys.SignIns);

			Show();
			Assert.Equal(0f, Time.timeScale);
			var page = Page();
			Assert.Contains(">It is fine</button>", page.Content);
			Assert.False(page.IsShowing);
			Host.Step(10);
			Assert.Single(Spinners());

			page.ReceiveMessage("uniwebview://message?text=LOAD");
			Assert.True(page.IsShowing);
			page.ReceiveMessage("uniwebview://message?text=VOTE2");
			Assert.True(Host.RunUntil(() => server.Surveys.Votes.Count == 1, 30f));
			Assert.Equal("2", server.Surveys.Votes[0].VariantId);
			Assert.Null(_result);

			page.ReceiveMessage("uniwebview://message?text=CLOSE");
			Assert.True(Host.RunUntil(() => _result != null, 5f));
			Assert.Equal(AdsResult.SHOWN, _result);
			Assert.Equal(1f, Time.timeScale);
			Host.Step(10);
			Assert.False(page);
			Assert.Empty(Spinners());
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void SurveyReadPastTheTimeLimitThenClosedCallsBackShownOnce()
		{
			using var server = Servers.StubServer.Start();
			Environment.SetEnvironmentVariable("STUB_URL_MAP", server.UrlMap);
			SurveyScene.Build();
			Assert.True(Host.RunUntil(() => PlayerPrefs.HasKey(Token), 30f));
			var results = new System.Collections.Generic.List<AdsResult>();
			ExperimentSDKManager.Instance.Show(results.Add);
			var page = Page();
			page.ReceiveMessage("uniwebview://message?text=LOAD");

			Assert.False(CrossPromoScene.RunRealtime(() => results.Count > 0, 17f));
			page.ReceiveMessage("uniwebview://message?text=CLOSE");
			Host.Step(10);
			Assert.Equal(new[] { AdsResult.SHOWN }, results);
		}

		[Fact]
		public void SurveyPageThatNeverSaysLoadFailsByTheTimeout()
		{
			using var server = Servers.StubServer.Start();
			Environment.SetEnvironmentVariable("STUB_URL_MAP", server.UrlMap);
			SurveyScene.Build();
			Assert.True(Host.RunUntil(() => PlayerPrefs.HasKey(Token), 30f));
			Show();
			Page();

			Assert.True(CrossPromoScene.RunRealtime(() => _result != null, 20f));
			Assert.Equal(AdsResult.FAILED, _result);
			Assert.Equal(1f, Time.timeScale);
		}

		[Fact]
		public void StoredTokenTheServerRejectsLeadsToANewSignInAndTheSurveyStillShows()
		{
			using var server = Servers.StubServer.Start();
			Environment.SetEnvironmentVariable("STUB_URL_MAP", server.UrlMap);
			SurveyScene.Build();
			Assert.True(Host.RunUntil(() => PlayerPrefs.HasKey(Token), 30f));
			var stored = PlayerPrefs.GetString(Token);
			server.Surveys.ForgetTokens();

			Relaunch();
			SurveyScene.Build();
			Host.Step(10);
			Assert.Equal(1, server.Surveys.SignIns);
			Show();
			var page = Page();
			Assert.Equal(2, server.Surveys.SignIns);
			Assert.NotEqual(stored, PlayerPrefs.GetString(Token));

			page.ReceiveMessage("uniwebview://message?text=LOAD");
			page.ReceiveMessage("uniwebview://message?text=VOTE1");
			Assert.True(Host.RunUntil(() => server.Surveys.Votes.Count == 1, 30f));
			page.ReceiveMessage("uniwebview://message?text=CLOSE");
			Assert.True(Host.RunUntil(() => _result != null, 30f));
			Assert.Equal(AdsResult.SHOWN, _result);
			Assert.Equal(1f, Time.timeScale);
			Host.Step(10);
			Assert.Empty(Spinners());
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void WithNoServerTheSurveyFailsAndTheGameGoesOn()
		{
			Environment.SetEnvironmentVariable("STUB_URL_MAP", "https://survey.example:443=http://127.0.0.1:1/survey");
			SurveyScene.Build();
			Host.Step(30);
			Assert.False(PlayerPrefs.HasKey(Token));

			Show();
			Assert.True(Host.RunUntil(() => _result != null, 30f));
			Assert.Equal(AdsResult.FAILED, _result);
			Assert.Equal(1f, Time.timeScale);
			Host.Step(10);
			Assert.Empty(Spinners());
			Assert.Null(UnityEngine.Object.FindObjectOfType<UniWebView>());
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void PaidFullVersionSkipsTheSurvey()
		{
			using var server = Servers.StubServer.Start();
			Environment.SetEnvironmentVariable("STUB_URL_MAP", server.UrlMap);
			SurveyScene.Build();
			UnityEngine.Purchasing.StoreBilling.PaidProductIds.Add("FullVersion");
			Assert.True(Host.RunUntil(() => PlayerPrefs.HasKey(Token), 30f));

			Show();
			Assert.Equal(AdsResult.SHOWN, _result);
			Assert.Equal(1f, Time.timeScale);
			Host.Step(30);
			Assert.Null(UnityEngine.Object.FindObjectOfType<UniWebView>());
		}

		[Fact]
		public void SampleClearsItsTokenSignsInAndShowsASurvey()
		{
			using var server = Servers.StubServer.Start();
			Environment.SetEnvironmentVariable("STUB_URL_MAP", server.UrlMap);
			PlayerPrefs.SetString(Token, "t-unknown");
			var log = new System.Collections.Generic.List<string>();
			Application.LogCallback listen = (text, _, __) => log.Add(text);
			Application.logMessageReceived += listen;
			try
			{
				var sample = SurveyScene.BuildSample(cleanAuth: true);
				Assert.True(Host.RunUntil(() => log.Contains("Experiments initialized!"), 30f));
				Assert.Equal(1, server.Surveys.SignIns);
				Assert.NotEqual("t-unknown", PlayerPrefs.GetString(Token));

				sample.InitSurvey();
				var page = Page();
				page.ReceiveMessage("uniwebview://message?text=LOAD");
				Assert.Contains("BEGIN DISPLAY", log);
				page.ReceiveMessage("uniwebview://message?text=CLOSE");
				Assert.True(Host.RunUntil(() => log.Contains("FINISH DISPLAY"), 5f));
				Assert.Equal(1, server.Surveys.SignIns);
				Assert.Empty(Host.Exceptions);
			}
			finally { Application.logMessageReceived -= listen; }
		}
	}
}
