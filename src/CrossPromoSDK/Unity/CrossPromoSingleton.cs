namespace CrossPromoSDK.Unity {
	/// <summary>One lazily made instance per type.</summary>
	public class CrossPromoSingleton<T> where T : class, new() {
		static T _instance;

		public static T GetInstance() {
			return _instance ?? (_instance = new T());
		}
	}
}
