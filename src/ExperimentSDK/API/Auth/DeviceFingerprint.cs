/*
 * A stable id of this device for sign-in: the SHA-256 digest of the id the system reports.
 */
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace ExperimentSDK.API.Auth
{
    public static class DeviceFingerprint
    {
        public static byte[] GetDeviceFingerprint()
        {
            return SHA256.HashData(Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier ?? ""));
        }
    }
}
