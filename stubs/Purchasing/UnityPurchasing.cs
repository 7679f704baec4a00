// Stand-in for Unity IAP (UnityEngine.Purchasing). Billing is ALWAYS unpaid: initialization succeeds at
// once, a purchase fails (OnPurchaseFailed), a restore finds nothing, no product has a receipt.
// Only tests set it to paid: StoreBilling.PaidProductIds (empty by default) is a plain static set that
// test code fills; no key, file, setting or environment variable reaches it. Like a store account it
// outlives Host.Reset() (a relaunch): the test that fills it clears it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	/// <summary>The store's record of paid products. Only tests add to it.</summary>
	public static class StoreBilling
	{
		public static readonly HashSet<string> PaidProductIds = new HashSet<string>();
	}

	public enum ProductType { NonConsumable }
	public enum InitializationFailureReason { PurchasingUnavailable }
	public enum PurchaseProcessingResult { Complete }
	public enum PurchaseFailureReason { PaymentDeclined }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
		void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreExtension { }

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IPurchasingModule { }

	public sealed class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public static class AppleAppStore { public const string Name = "AppleAppStore"; }
	public static class GooglePlay { public const string Name = "GooglePlay"; }

	public sealed class IDs : IEnumerable<KeyValuePair<string, string>>
	{
		private readonly Dictionary<string, string> _byStore = new Dictionary<string, string>();
		public void Add(string id, string store) { _byStore[store] = id; }
		public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return _byStore.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public sealed class ProductDefinition
	{
		public string id;
		public string storeSpecificId;
	}

	/// <summary>
	/// Price fields stay empty here, whereas Unity IAP fills them from the store's catalog.
	/// </summary>
	public sealed class ProductMetadata
	{
		public string localizedPriceString = "";
		public decimal localizedPrice;
		public string isoCurrencyCode = "";
	}

	public sealed class Product
	{
		public ProductDefinition definition;
		public ProductMetadata metadata = new ProductMetadata();
		public bool availableToPurchase = true;
		public bool hasReceipt => StoreBilling.PaidProductIds.Contains(definition.id);
	}

	public sealed class ProductCollection
	{
		internal readonly List<Product> all = new List<Product>();
		public Product WithID(string id) { return all.Find(p => p.definition.id == id); }
	}

	public sealed class PurchaseEventArgs
	{
		public Product purchasedProduct;
	}

	public sealed class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }

		/// <summary>
		/// Only the GooglePlay id becomes storeSpecificId, whatever the platform; Unity IAP uses
		/// the id listed for the store in use.
		/// </summary>
		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			string storeId = id;
			foreach (var pair in storeIDs)
				if (pair.Key == GooglePlay.Name) storeId = pair.Value;
			products.Add(new ProductDefinition { id = id, storeSpecificId = storeId });
			return this;
		}
	}

	public static class UnityPurchasing
	{
		/// <summary>
		/// OnInitialized runs before Initialize returns and OnInitializeFailed never runs; in Unity
		/// IAP initialization completes later.
		/// </summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var store = new Store(listener);
			foreach (var definition in builder.products)
				store.products.all.Add(new Product { definition = definition });
			listener.OnInitialized(store, store);
		}

		private sealed class Store : IStoreController, IExtensionProvider, IAppleExtensions
		{
			private readonly IStoreListener _listener;
			public ProductCollection products { get; } = new ProductCollection();

			public Store(IStoreListener listener) { _listener = listener; }

			/// <summary>
			/// The listener is answered before this returns; in Unity IAP the purchase result
			/// arrives later.
			/// </summary>
			public void InitiatePurchase(Product product)
			{
				if (StoreBilling.PaidProductIds.Contains(product.definition.id))
					_listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
				else
					_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
			}

			public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

			public void RestoreTransactions(Action<bool> callback)
			{
				foreach (var product in products.all)
					if (product.hasReceipt)
						_listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
				callback(true);
			}
		}
	}
}
