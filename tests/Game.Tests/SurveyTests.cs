/*
 * Checks the survey shown through ExperimentSDKManager against the server ServedTest provides.
 * Signing in saves a token under EXP_AUTH_TOKEN. Show pauses time and opens a web view, and LOAD,
 * VOTE and CLOSE messages sent into that page drive it. Show's callback result lands in _result,
 * which the tests poll for. Each outcome is checked as SHOWN or FAILED, together with timeScale
 * returning to 1, no loading spinner left behind, and the number of sign-ins the server counted.
 * The time-limit cases wait with RunRealtime instead of Host.RunUntil.
 */
using System;
using System.Linq;
using ExperimentSDK;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class SurveyTests : ServedTest
	{
		/// <summary>
		/// The PlayerPrefs key holding the sign-in token; its presence is how the tests tell that
		/// sign-in finished.
		/// </summary>
		private const string Token = "EXP_AUTH_TOKEN";
		/// <summary>
		/// Nullable, so that "no callback yet" can be told apart from any result.
		/// </summary>
		private AdsResult? _result;

		/// <summary>The loading overlays on screen.</summary>
		private static ExperimentSDK.RotatePreloader[] Spinners() => UnityEngine.Object.FindObjectsOfType<ExperimentSDK.RotatePreloader>();

		/// <summary>The game launched (the survey manager among the kept objects) and signed in.</summary>
		private static void SignedIn()
		{
			Launch();
			// Waits up to 30 s for the token to be saved.
			Assert.True(Host.RunUntil(() => PlayerPrefs.HasKey(Token), 30f));
		}

		private void Show() => ExperimentSDKManager.Instance.Show(r => _result = r);

		/// <summary>The survey page's web view (the cross-promotion's ads load in others), once loaded.</summary>
		private static UniWebView Survey() => UnityEngine.Object.FindObjectsOfType<UniWebView>().FirstOrDefault(v => v.Content?.Contains(Servers.SurveyServer.Question) == true);
		/// <summary>
		/// Polls up to 30 s for the survey's web view and fails the test if none appears.
		/// </summary>
		private static UniWebView Page()
		{
			UniWebView view = null;
			Assert.True(Host.RunUntil(() => (view = Survey()) != null, 30f));
			return view;
		}

		[Fact]
		public void ShownSurveyPostsTheVoteAndCloseCallsBackShown()
		{
			SignedIn();
			Assert.Equal(1, _server.Surveys.SignIns);

			Show();
			// Show pauses the game at once, before the page even exists.
			Assert.Equal(0f, Time.timeScale);
			var page = Page();
			Assert.Contains(">It is fine</button>", page.Content);
			// The content is loaded but hidden until the page sends LOAD; until then exactly one
			// spinner is on screen.
			Assert.False(page.IsShowing);
			Host.Step(10);
			Assert.Single(Spinners());

			page.ReceiveMessage("uniwebview://message?text=LOAD");
			Assert.True(page.IsShowing);
			page.ReceiveMessage("uniwebview://message?text=VOTE2");
			Assert.True(Host.RunUntil(() => _server.Surveys.Votes.Count == 1, 30f));
			Assert.Equal("2", _server.Surveys.Votes[0].VariantId);
			// A vote reaches the server but does not finish the survey; only CLOSE calls back.
			Assert.Null(_result);

			page.ReceiveMessage("uniwebview://message?text=CLOSE");
			Assert.True(Host.RunUntil(() => _result != null, 5f));
			Assert.Equal(AdsResult.SHOWN, _result);
			Assert.Equal(1f, Time.timeScale);
			Host.Step(10);
			// Ten steps after closing, the web view has been destroyed.
			Assert.False(page);
			Assert.Empty(Spinners());
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void SurveyReadPastTheTimeLimitThenClosedCallsBackShownOnce()
		{
			SignedIn();
			// A list instead of _result, so that a second callback would show up as an extra
			// entry.
			var results = new System.Collections.Generic.List<AdsResult>();
			ExperimentSDKManager.Instance.Show(results.Add);
			var page = Page();
			page.ReceiveMessage("uniwebview://message?text=LOAD");

			// After LOAD, 17 s pass without a result, so a loaded page is not ended by the time
			// limit; CLOSE then yields exactly one SHOWN.
			Assert.False(RunRealtime(() => results.Count > 0, 17f));
			page.ReceiveMessage("uniwebview://message?text=CLOSE");
			Host.Step(10);
			Assert.Equal(new[] { AdsResult.SHOWN }, results);
		}

		[Fact]
		public void SurveyPageThatNeverSaysLoadFailsByTheTimeout()
		{
			SignedIn();
			Show();
			Page();

			// With no LOAD message the result arrives within 20 s as FAILED, and time resumes.
			Assert.True(RunRealtime(() => _result != null, 20f));
			Assert.Equal(AdsResult.FAILED, _result);
			Assert.Equal(1f, Time.timeScale);
		}

		[Fact]
		public void StoredTokenTheServerRejectsLeadsToANewSignInAndTheSurveyStillShows()
		{
			SignedIn();
			var stored = PlayerPrefs.GetString(Token);
			// The server drops the issued tokens, so the stored one is refused the next time it is
			// used.
			_server.Surveys.ForgetTokens();

			Relaunch();
			Launch();
			Host.Step(10);
			// A relaunch with a stored token does not sign in again; the second sign-in happens
			// only when Show's request is refused, and it saves a different token.
			Assert.Equal(1, _server.Surveys.SignIns);
			Show();
			var page = Page();
			Assert.Equal(2, _server.Surveys.SignIns);
			Assert.NotEqual(stored, PlayerPrefs.GetString(Token));

			page.ReceiveMessage("uniwebview://message?text=LOAD");
			page.ReceiveMessage("uniwebview://message?text=VOTE1");
			Assert.True(Host.RunUntil(() => _server.Surveys.Votes.Count == 1, 30f));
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
			// Maps the survey server to a closed local port, so sign-in never succeeds and no
			// token is saved.
			Environment.SetEnvironmentVariable("STUB_URL_MAP", "https://survey.example:443=http://127.0.0.1:1/survey");
			Launch();
			Host.Step(30);
			Assert.False(PlayerPrefs.HasKey(Token));

			Show();
			Assert.True(Host.RunUntil(() => _result != null, 30f));
			Assert.Equal(AdsResult.FAILED, _result);
			Assert.Equal(1f, Time.timeScale);
			Host.Step(10);
			Assert.Empty(Spinners());
			Assert.Null(Survey());
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void PaidFullVersionSkipsTheSurvey()
		{
			Launch();
			// Paid after launch. Sign-in still completes, but Show answers SHOWN at once, checked
			// with no wait, and no page opens.
			UnityEngine.Purchasing.StoreBilling.PaidProductIds.Add("FullVersion");
			Assert.True(Host.RunUntil(() => PlayerPrefs.HasKey(Token), 30f));

			Show();
			Assert.Equal(AdsResult.SHOWN, _result);
			Assert.Equal(1f, Time.timeScale);
			Host.Step(30);
			Assert.Null(Survey());
		}

		[Fact]
		public void SampleClearsItsTokenSignsInAndShowsASurvey()
		{
			// A preset unknown token, which the sample with cleanAuth has to discard before
			// signing in afresh.
			PlayerPrefs.SetString(Token, "t-unknown");
			var log = new System.Collections.Generic.List<string>();
			Application.LogCallback listen = (text, _, __) => log.Add(text);
			Application.logMessageReceived += listen;
			try
			{
				var sample = Host.Build(() => Player.SampleScenes.BuildSurveySample(cleanAuth: true));
				Assert.True(Host.RunUntil(() => log.Contains("Experiments initialized!"), 30f));
				Assert.Equal(1, _server.Surveys.SignIns);
				Assert.NotEqual("t-unknown", PlayerPrefs.GetString(Token));

				Press(sample, "Show");
				var page = Page();
				page.ReceiveMessage("uniwebview://message?text=LOAD");
				Assert.Contains("BEGIN DISPLAY", log);
				page.ReceiveMessage("uniwebview://message?text=CLOSE");
				Assert.True(Host.RunUntil(() => log.Contains("FINISH DISPLAY"), 5f));
				// Showing used the fresh token, so the sign-in count stays at one.
				Assert.Equal(1, _server.Surveys.SignIns);
				Assert.Empty(Host.Exceptions);
			}
			finally { Application.logMessageReceived -= listen; }
		}
	}
}
