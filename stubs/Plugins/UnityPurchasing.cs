// Stand-in for Unity IAP (UnityEngine.Purchasing): a store without prices that answers every purchase unpaid unless a test tells it to deliver.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, UserCancelled, PaymentDeclined, Unknown }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product, string payload);
		void ConfirmPendingPurchase(Product product);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>();
	}

	public interface IAppleExtensions
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IGooglePlayConfiguration
	{
		void SetPublicKey(string key);
	}

	public interface IPurchasingModule { }

	public abstract class AbstractPurchasingModule : IPurchasingModule { }

	public class StandardPurchasingModule : AbstractPurchasingModule
	{
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	/// <summary>Store-specific product ids: store name -> id.</summary>
	public class IDs : IEnumerable<KeyValuePair<string, string>>
	{
		readonly Dictionary<string, string> _ids = new Dictionary<string, string>();

		public void Add(string id, params string[] stores)
		{
			foreach (string store in stores) { _ids[store] = id; }
		}

		internal string For(string store, string fallback)
		{
			string id;
			return _ids.TryGetValue(store, out id) ? id : fallback;
		}

		public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return _ids.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class ConfigurationBuilder : IGooglePlayConfiguration
	{
		internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();
		internal string publicKey;

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			return new ConfigurationBuilder();
		}

		/// <summary>The store configuration (only IGooglePlayConfiguration is offered).</summary>
		public T Configure<T>() { return (T)(object)this; }

		void IGooglePlayConfiguration.SetPublicKey(string key) { publicKey = key; }

		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			string storeId = storeIDs == null ? id : storeIDs.For(StandInStore.StoreName, id);
			definitions.Add(new ProductDefinition(id, storeId, type));
			return this;
		}
	}

	public class ProductDefinition
	{
		public string id { get; private set; }
		public string storeSpecificId { get; private set; }
		public ProductType type { get; private set; }

		public ProductDefinition(string id, string storeSpecificId, ProductType type)
		{
			this.id = id;
			this.storeSpecificId = storeSpecificId;
			this.type = type;
		}
	}

	/// <summary>The store has no price list: texts are empty and the price is 0.</summary>
	public class ProductMetadata
	{
		public string localizedPriceString { get { return string.Empty; } }
		public string localizedTitle { get { return string.Empty; } }
		public string localizedDescription { get { return string.Empty; } }
		public string isoCurrencyCode { get { return string.Empty; } }
		public decimal localizedPrice { get { return 0m; } }
	}

	public class Product
	{
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		public bool availableToPurchase { get { return true; } }
		/// <summary>Receipt and transaction of the latest purchase of this product (null before).</summary>
		public string receipt { get; internal set; }
		public string transactionID { get; internal set; }
		public bool hasReceipt { get { return receipt != null; } }

		internal Product(ProductDefinition definition)
		{
			this.definition = definition;
			metadata = new ProductMetadata();
		}
	}

	public class ProductCollection
	{
		public Product[] all { get; private set; }

		internal ProductCollection(Product[] all) { this.all = all; }

		public Product WithID(string id)
		{
			foreach (Product product in all)
			{
				if (product.definition.id == id || product.definition.storeSpecificId == id) { return product; }
			}
			return null;
		}
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }

		public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
	}

	public static class UnityPurchasing
	{
		/// <summary>
		/// On the next frame: OnInitialized with the builder's products, then every purchase still
		/// pending in this process is delivered again through ProcessPurchase.
		/// </summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			StandInStore store = new StandInStore(listener, builder.definitions);
			PluginCallbackQueue.NextFrame(store.Open);
		}
	}

	/// <summary>
	/// The stand-in store (Google Play, as on the game's Android build) behind IStoreController.
	/// Its static members are the test hooks; pending purchases live only as long as the process.
	/// </summary>
	public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
	{
		public const string StoreName = "GooglePlay";

		/// <summary>Test hook: the next InitiatePurchase is paid and delivered (one-shot); otherwise the store declines.</summary>
		public static bool DeliverNextPurchase;
		/// <summary>Delivered purchases not yet confirmed (Pending result and no ConfirmPendingPurchase yet).</summary>
		public static readonly List<Product> Pending = new List<Product>();
		/// <summary>Transaction ids the game confirmed with ConfirmPendingPurchase, in order.</summary>
		public static readonly List<string> Confirmed = new List<string>();

		readonly IStoreListener _listener;

		public ProductCollection products { get; private set; }

		internal StandInStore(IStoreListener listener, List<ProductDefinition> definitions)
		{
			_listener = listener;
			products = new ProductCollection(definitions.ConvertAll(d => new Product(d)).ToArray());
		}

		internal void Open()
		{
			_listener.OnInitialized(this, this);
			foreach (Product old in Pending.ToArray())
			{
				Product product = products.WithID(old.definition.id);
				if (product == null) { continue; }
				product.receipt = old.receipt;
				product.transactionID = old.transactionID;
				Pending.Remove(old);
				Deliver(product);
			}
		}

		public void InitiatePurchase(Product product, string payload)
		{
			bool paid = DeliverNextPurchase;
			DeliverNextPurchase = false;
			PluginCallbackQueue.NextFrame(() =>
			{
				if (Pending.Exists(p => p.definition.id == product.definition.id))
				{
					_listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending);
					return;
				}
				if (!paid)
				{
					_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
					return;
				}
				product.transactionID = Guid.NewGuid().ToString("N");
				product.receipt = "{\"Store\":\"" + StoreName + "\",\"TransactionID\":\"" + product.transactionID
					+ "\",\"Payload\":\"" + (payload ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"}";
				Deliver(product);
			});
		}

		void Deliver(Product product)
		{
			Pending.Add(product);
			if (_listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Complete)
			{
				Pending.Remove(product);
			}
		}

		public void ConfirmPendingPurchase(Product product)
		{
			if (product == null) { return; }
			if (Pending.RemoveAll(p => p.transactionID == product.transactionID) > 0)
			{
				Confirmed.Add(product.transactionID);
			}
		}

		public T GetExtension<T>() { return (T)(object)this; }

		/// <summary>Consumables are never restored, so the restore ends at once with nothing delivered.</summary>
		public void RestoreTransactions(Action<bool> callback)
		{
			PluginCallbackQueue.NextFrame(() => callback(true));
		}
	}
}
