/*
 * Stable ids of this device for sign-in: SHA-256 digests of what the system reports about it.
 */
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace CrossPromoSDK.Unity {
	public static class Fingerprint {
		public static byte[] GetHardwareFingerprint() {
			return Digest(SystemInfo.deviceModel + "|" + SystemInfo.processorType);
		}

		public static byte[] GetDeviceFingerprint() {
			return Digest(SystemInfo.deviceUniqueIdentifier);
		}

		static byte[] Digest(string text) {
			return SHA256.HashData(Encoding.UTF8.GetBytes(text ?? ""));
		}
	}
}
