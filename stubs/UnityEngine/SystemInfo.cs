// Stand-in for UnityEngine.SystemInfo (Unity is the host and is not rebuilt): describes this
// machine; the host may set the device model (and the identifier) to play another device, until
// Host.Reset. The identifier is stable: a hash of the machine and user names.
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class SystemInfo
	{
		private static readonly string DefaultId = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToLowerInvariant();
		static SystemInfo() => Host.ResetHooks += () => { deviceModel = "PC"; deviceUniqueIdentifier = DefaultId; };
		public static string deviceModel { get; set; } = "PC";
		public static string deviceUniqueIdentifier { get; set; } = DefaultId;
		public static string operatingSystem => RuntimeInformation.OSDescription;
		public static string processorType => RuntimeInformation.ProcessArchitecture.ToString();
	}
}
