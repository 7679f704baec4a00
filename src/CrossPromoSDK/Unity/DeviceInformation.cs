using CrossPromoSDK.API.Auth;
using UnityEngine;

namespace CrossPromoSDK.Unity {
	public static class DeviceInformation {
		const float TabletDiagonalInches = 6.5f;

		/// <summary>A screen whose diagonal is 6.5 inches or more is a tablet; an unknown dpi counts as a phone.</summary>
		public static DeviceType DetermineDeviceType() {
			if (Screen.dpi <= 0) {
				return DeviceType.Phone;
			}

			float diagonal = Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height) / Screen.dpi;
			return diagonal >= TabletDiagonalInches ? DeviceType.Tablet : DeviceType.Phone;
		}
	}
}
