/*
 * An advertisement shown in a web view: the creative's page is ContainerUrl.GetUrlForType(type) +
 * assetUrl. ReflectedAdvertisement finds this class by its name, so it stays in the global
 * namespace under this name. The page talks back with UniWebView messages:
 *   uniwebview://click  the user tapped the ad: reports clicked (the manager closes the ad and
 *                       opens the store link);
 *   uniwebview://close  the user closed the ad: marks it finished, reports closed, then finished.
 * The web view's own close button (back) reports closed, unfinished.
 */
using System;
using CrossPromoSDK.Advertisement;
using CrossPromoSDK.API.Advertisement;
using CrossPromoSDK.Configuration;
using CrossPromoSDK.Events;
using UnityEngine;
using Object = UnityEngine.Object;

public class WebViewAdvertisement : AbstractAdvertisement {
	public const string ClickPath = "click";
	public const string ClosePath = "close";

	IAdvertisementCallbacks _callbacks;
	UniWebView _webView;

	public WebViewAdvertisement(Creative creative) : base(creative) {
	}

	public override void SetCallbackListener(IAdvertisementCallbacks callbacks) {
		_callbacks = callbacks;
	}

	public override void Init() {
		var go = new GameObject("[CPS WebView " + Id + "]");
		Object.DontDestroyOnLoad(go);
		_webView = go.AddComponent<UniWebView>();
		_webView.Frame = new Rect(0, 0, Screen.width, Screen.height);
		if (RemoteConfiguration.UseTransparentWebView) {
			_webView.SetBackgroundColor(Color.clear);
		}

		_webView.OnPageFinished += (view, statusCode, url) => {
			if (statusCode >= 200 && statusCode < 300) {
				_callbacks?.OnAdvertisementLoadedCb();
			} else {
				_callbacks?.OnAdvertisementFailedToLoadCb(new Exception("HTTP " + statusCode + " for " + url));
			}
		};
		_webView.OnPageErrorReceived += (view, errorCode, errorMessage) =>
			_callbacks?.OnAdvertisementFailedToLoadCb(new Exception(errorMessage));
		_webView.OnMessageReceived += (view, message) => {
			if (message.Path == ClickPath) {
				_callbacks?.OnAdvertisementClickedCb();
			} else if (message.Path == ClosePath) {
				IsFinished = true;
				_callbacks?.OnAdvertisementClosedCb();
				_callbacks?.OnAdvertisementFinishedCb();
			}
		};
		_webView.OnShouldClose += view => {
			_callbacks?.OnAdvertisementClosedCb();
			return false;
		};
	}

	public override void Load() {
		_callbacks?.OnAdvertisementBeginsToLoadCb();
		_webView.Load(ContainerUrl.GetUrlForType(Creative.type) + Creative.assetUrl);
	}

	public override void Display() {
		_webView.Show();
	}

	public override void Dispose() {
		if (_webView) {
			Object.Destroy(_webView.gameObject);
		}
		_webView = null;
	}
}
