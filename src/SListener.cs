/*
 * Connects the game to Unity IAP: it registers each product that has a price entry in SManager as
 * a consumable, relays purchase results to SManager, and keeps each delivered purchase pending
 * until Consume confirms it. Purchases that arrive while no purchase was started here are queued
 * and granted later through ConsumeProd.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System.Collections.Generic;

public class SListener : MonoBehaviour, IStoreListener
{
	internal static SListener instance;

	internal bool processingPurchase;
	// Purchases the store delivered while none was started here (e.g. pending from an earlier run);
	// granted one by one from the map through ConsumeManager.
	internal Queue<Product> conList = new Queue<Product>();

	IStoreController controller;
	Product pending;
	string payload;

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
			ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
			// Product ids are the objectTypes names of the price keys; OnInitialized reads them
			// back with SManager.ParseType.
			foreach (int type in SManager.hardCurrFormatedPrice.Keys)
			{
				builder.AddProduct(((objectTypes)type).ToString(), ProductType.Consumable);
			}
			UnityPurchasing.Initialize(this, builder);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	public void OnInitialized(IStoreController storeController, IExtensionProvider extensions)
	{
		controller = storeController;
		foreach (Product product in controller.products.all)
		{
			SManager.hardCurrFormatedPrice[SManager.ParseType(product.definition.id)] = product.metadata.localizedPriceString;
		}
	}

	internal void P(string sku, string devPayload)
	{
		// Before OnInitialized has run there is no controller, so the request fails at once.
		if (controller == null)
		{
			SManager.PFailed(sku);
			return;
		}
		processingPurchase = true;
		payload = devPayload;
		controller.InitiatePurchase(sku, devPayload);
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{
		if (!processingPurchase)
		{
			conList.Enqueue(e.purchasedProduct);
			// Pending makes the store keep the transaction open until ConfirmPendingPurchase is
			// called for it.
			return PurchaseProcessingResult.Pending;
		}
		pending = e.purchasedProduct;
		SManager.PComp(pending.transactionID, pending.definition.id, payload);
		SManager.PC(pending.transactionID, pending.definition.id, payload);
		return PurchaseProcessingResult.Pending;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
	{
		if (reason == PurchaseFailureReason.UserCancelled)
		{
			SManager.PCancelled();
		}
		else
		{
			SManager.PFailed(SManager.lastItemS);
		}
	}

	// Called by SManager.PC once the product is granted.
	internal void Consume(string orderId)
	{
		// Only the matching transaction is confirmed; the processing flag is cleared in every
		// case, so a new purchase can start.
		if (pending != null && pending.transactionID == orderId)
		{
			controller.ConfirmPendingPurchase(pending);
			pending = null;
		}
		processingPurchase = false;
	}

	internal void Tp(string sku)
	{
		if (ConsumeManager.instance != null)
		{
			ConsumeManager.instance.ShowConsume(sku);
		}
	}

	internal void ConsumeProd()
	{
		if (conList.Count > 0)
		{
			// Stored as pending so the Consume call after the grant can confirm it; the payload is
			// null because none was recorded for it.
			pending = conList.Dequeue();
			SManager.PC(pending.transactionID, pending.definition.id, null);
		}
	}
}
