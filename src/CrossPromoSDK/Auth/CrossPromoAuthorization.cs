/*
 * Keeps the device's sign-in state: a long-lived consumer token kept in PlayerPrefs across
 * launches, and a session token for the current run. The static constructor restores the saved
 * token and drops it once it has expired. Authorize sends the token to create a session and saves
 * any new token that comes back. AuthorizeRequest then adds the session to each outgoing request,
 * so it has an effect only after Authorize completes.
 */
using CrossPromoSDK.API.Auth;
using CrossPromoSDK.Util;
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityFx.Async;
using UnityFx.Async.Promises;

namespace CrossPromoSDK.Auth
{
	public class CrossPromoAuthorization
	{
		public const string ConsumerTokenKey = "CPS_CONSUMER_TOKEN";
		public const string ConsumerTokenExpiryKey = "CPS_CONSUMER_TOKEN_EXPIRY";

		public static string SessionToken { get; private set; }
		public static string SavedConsumerToken { get; private set; }
		public static DateTime SavedConsumerTokenExpiry { get; private set; }


		/// <summary>
		/// Runs once, on first use of the class. The expiry is stored as the string form of
		/// DateTime.ToBinary. An expiry that can't be parsed leaves the saved token in place.
		/// </summary>
		static CrossPromoAuthorization()
		{
			Log.Debug("read consumer token");

			if (PlayerPrefs.HasKey(ConsumerTokenKey))
			{
				Log.Debug("restore saved consumer token");

				SavedConsumerToken = PlayerPrefs.GetString(ConsumerTokenKey);
			}
			else
			{
				Log.Debug("no stored consumer token");
			}

			if (PlayerPrefs.HasKey(ConsumerTokenExpiryKey))
			{
				string value = PlayerPrefs.GetString(ConsumerTokenExpiryKey);
				long longValue;

				if(long.TryParse(value, out longValue))
				{
					SavedConsumerTokenExpiry = DateTime.FromBinary(longValue);

					if(DateTime.Now >= SavedConsumerTokenExpiry)
					{
						Log.Warning("consumer token is expired");

						SavedConsumerToken = "";

						PlayerPrefs.DeleteKey(ConsumerTokenKey);
						PlayerPrefs.DeleteKey(ConsumerTokenExpiryKey);
					}
				}
				else
				{
					Log.Error("failed to parse consumer token");
				}
			}
		}

		public static IAsyncOperation Authorize(AuthParams authParams)
		{
			// This is null or empty on first launch, or after the constructor cleared an expired
			// token.
			authParams.consumerToken = SavedConsumerToken;

			return AuthAPI.CreateSession(authParams).Then( (authResult) =>
			{
				SessionToken = authResult.sessionId;

				Log.Debug("receive session token");

				// Only a non-empty returned token replaces the saved one, so a reply without a
				// token keeps the current token and expiry.
				if(!string.IsNullOrEmpty(authResult.consumerToken))
				{
					Log.Debug("receive & save consumer token");

					SavedConsumerToken = authResult.consumerToken;

					//receive expire at in UNIX timestamp
					SavedConsumerTokenExpiry = authResult.expiresAt.ConvertFromUnixTimestamp();
					Log.Debug("set {0}", ConsumerTokenKey);
					Log.Debug("set {0} {1}", ConsumerTokenExpiryKey, SavedConsumerTokenExpiry.ToBinary().ToString());

					PlayerPrefs.SetString(ConsumerTokenKey, SavedConsumerToken);
					PlayerPrefs.SetString(ConsumerTokenExpiryKey, SavedConsumerTokenExpiry.ToBinary().ToString());
					PlayerPrefs.Save();
				}
			});
		}

		/// <summary>
		/// Until a session exists, requests go out with no Authorization header.
		/// </summary>
		public static void AuthorizeRequest(UnityWebRequest www)
		{
			if (!string.IsNullOrEmpty(SessionToken))
			{
				www.SetRequestHeader("Authorization", SessionToken);
			}
		}
	}
}
