using UnityEngine;

namespace CrossPromoSDK.Unity {
	public class CrossPromoBehaviour<T> : MonoBehaviour where T : MonoBehaviour {
		/// <summary>A new GameObject named after T, carrying a new T.</summary>
		public static T CreateInstance() {
			return new GameObject(typeof(T).Name).AddComponent<T>();
		}
	}
}
