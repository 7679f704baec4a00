/*
 * Defines the device sign-in request and reply, and posts the request to /auth/create.
 * CrossPromoAuthorization fills consumerToken from storage, keeps sessionId for request headers,
 * and saves the returned consumerToken together with expiresAt.
 */
using CrossPromoSDK.Auth;
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityFx.Async;

namespace CrossPromoSDK.API.Auth
{
	[Serializable]
	public class AuthParams
	{
		public string consumerToken;
		public string sourceId;
		public string deviceId;
		public string hardware;
		public int screenWidth;
		public int screenHeight;
		public DeviceInfo deviceInfo;
		public bool fo;
		public string languageCode;
	}

	[Serializable]
	public class DeviceInfo
	{
		public string model;
		public string os;
		public DeviceType type;
	}

	[Serializable]
	public class AuthResult
	{
		public string sessionId;
		public string consumerToken;
		/// <summary>
		/// A Unix timestamp, converted to a DateTime before it is stored.
		/// </summary>
		public long expiresAt;
	}

	internal static class AuthAPI
	{
		public static IAsyncOperation<AuthResult> CreateSession(AuthParams authParams)
		{
			return HttpApiClient.HttpRequest<AuthResult>("/auth/create", JsonUtility.ToJson(authParams), "POST");
		}
	}
}
