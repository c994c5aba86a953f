// Stand-in for Unity IAP (UnityEngine.Purchasing). The store answers every purchase unpaid: on the next frame the
// listener hears OnPurchaseFailed(product, UserCancelled). Only a test's own StandInStore.PayNextPurchase() makes the
// next purchase pay (ProcessPurchase with a transaction id).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable }
	public enum PurchaseProcessingResult { Pending }
	public enum PurchaseFailureReason { UserCancelled }

	public interface IExtensionProvider { }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(string productId, string payload);
		void ConfirmPendingPurchase(Product product);
	}

	public class ProductDefinition
	{
		public string id { get; internal set; }
	}

	// The stand-in store has no catalogue of prices: the price stays empty.
	public class ProductMetadata
	{
		public string localizedPriceString { get; } = "";
	}

	public class Product
	{
		public ProductDefinition definition { get; internal set; }
		public ProductMetadata metadata { get; } = new ProductMetadata();
		public string transactionID { get; internal set; }
	}

	public class ProductCollection
	{
		internal readonly List<Product> list = new List<Product>();
		public Product[] all => list.ToArray();

		public Product WithID(string id)
		{
			return list.FirstOrDefault(p => p.definition.id == id);
		}
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }

		internal PurchaseEventArgs(Product product)
		{
			purchasedProduct = product;
		}
	}

	public class StandardPurchasingModule
	{
		public static StandardPurchasingModule Instance()
		{
			return new StandardPurchasingModule();
		}
	}

	public class ConfigurationBuilder
	{
		internal readonly ProductCollection products = new ProductCollection();

		public static ConfigurationBuilder Instance(StandardPurchasingModule module)
		{
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.list.Add(new Product { definition = new ProductDefinition { id = id } });
			return this;
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var store = new StandInStore(listener, builder.products);
			// Initialization always succeeds one frame later here; Unity IAP can instead call
			// OnInitializeFailed, for example when no store is available.
			StandInStore.Frames.Next(() => listener.OnInitialized(store, store));
		}
	}

	public class StandInStore : IStoreController, IExtensionProvider
	{
		static bool payNext;
		static int transactions;
		readonly IStoreListener listener;

		public ProductCollection products { get; private set; }

		// Test-only: the next purchase (that one only) is paid.
		public static void PayNextPurchase()
		{
			payNext = true;
		}

		internal StandInStore(IStoreListener listener, ProductCollection products)
		{
			this.listener = listener;
			this.products = products;
		}

		public void InitiatePurchase(string productId, string payload)
		{
			InitiatePurchase(products.WithID(productId), payload);
		}

		public void InitiatePurchase(Product product, string payload)
		{
			if(product == null)
			{
				Debug.LogWarning("Store: trying to purchase an unknown product");
				return;
			}
			bool paid = payNext;
			payNext = false;
			Frames.Next(() =>
			{
				if(!paid)
				{
					listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
					return;
				}
				product.transactionID = "standin." + ++transactions;
				// The listener's returned result is ignored here; in Unity IAP a Complete result
				// finishes the transaction, while Pending keeps it open until
				// ConfirmPendingPurchase.
				listener.ProcessPurchase(new PurchaseEventArgs(product));
			});
		}

		public void ConfirmPendingPurchase(Product product)
		{
			// Only logs here; in Unity IAP this finishes the pending transaction with the store.
			Debug.Log("Store: confirmed " + product.transactionID);
		}

		// A hidden object's coroutine carries the store's answers to the next frame.
		internal class Frames : MonoBehaviour
		{
			static Frames frames;

			internal static void Next(Action done)
			{
				if(frames == null)
				{
					var go = new GameObject("StoreStandIn");
					DontDestroyOnLoad(go);
					frames = go.AddComponent<Frames>();
				}
				frames.StartCoroutine(Wait(done));
			}

			static IEnumerator Wait(Action done)
			{
				yield return null;
				done();
			}
		}
	}
}
