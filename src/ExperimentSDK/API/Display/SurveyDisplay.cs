/*
 * Shows one survey in a web view. Open creates the hidden web view and loads the survey page,
 * ApiClient.BaseUrl + "/page?survey=<survey id>"; Display shows it once the page has said LOAD.
 * The page talks back with web-view messages of the form
 *     uniwebview://message?text=<TEXT>
 * and the text argument (the raw message when there is none) goes to WebViewContainer:
 *     LOAD             the page is ready: OnLoad;
 *     VOTE<variant id> the player chose that variant: ExperimentManager.Vote(survey, variant);
 *     CLOSE            the player is done: the web view closes, then OnFinish;
 *     ERROR<text>      the page failed: the web view closes, then OnError(text).
 * A page that fails to load (a load error, or an HTTP status of 400 or more) closes with OnError;
 * the web view's own close button finishes like CLOSE.
 */
using System;
using ExperimentSDK.Display;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ExperimentSDK.API.Display
{
    using ExperimentSDK.API.Survey;

    public sealed class SurveyDisplay
    {
        public event Action OnLoad;
        public event Action<string> OnError;
        public event Action OnFinish;

        private readonly Survey _survey;
        private readonly WebViewContainer _container = new WebViewContainer();
        private UniWebView _webView;

        private SurveyDisplay(Survey survey)
        {
            _survey = survey;

            _container.OnWebViewLoad = () => OnLoad?.Invoke();
            _container.OnWebViewVote = Vote;
            _container.OnWebViewClose = () => Close(null);
            _container.OnWebViewError = Close;

            var go = new GameObject("[EXP Survey]");
            Object.DontDestroyOnLoad(go);
            _webView = go.AddComponent<UniWebView>();
            _webView.Frame = new Rect(0, 0, Screen.width, Screen.height);

            _webView.OnPageFinished += (view, statusCode, url) =>
            {
                if (statusCode >= 400)
                    Close("HTTP " + statusCode + " for " + url);
            };
            _webView.OnPageErrorReceived += (view, errorCode, errorMessage) => Close(errorMessage);
            _webView.OnMessageReceived += (view, message) =>
                _container.HandleMessage(message.Args != null && message.Args.TryGetValue("text", out var text) ? text : message.RawMessage);
            _webView.OnShouldClose += view =>
            {
                _webView = null;
                OnFinish?.Invoke();
                return true;
            };
        }

        public static SurveyDisplay Open(Survey survey)
        {
            var display = new SurveyDisplay(survey);
            display._webView.Load(ApiClient.BaseUrl + "/page?survey=" + Uri.EscapeDataString(survey.id));
            return display;
        }

        public void Display()
        {
            _webView.Show();
        }

        private void Vote(string variantId)
        {
            var variant = Array.Find(_survey.variants, v => v.id == variantId);

            if (variant == null)
                Debug.LogWarning("Survey: unknown variant " + variantId);
            else
                ExperimentManager.Vote(_survey, variant, err => Debug.LogWarning("Survey: vote failed: " + err));
        }

        /// <summary>Closes the web view, then raises OnFinish, or OnError when there is an error.</summary>
        private void Close(string error)
        {
            if (_webView)
                Object.Destroy(_webView.gameObject);

            _webView = null;

            if (error == null)
                OnFinish?.Invoke();
            else
                OnError?.Invoke(error);
        }
    }
}
