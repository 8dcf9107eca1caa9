using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Resources.Scripts.Controls;
using Assets.Resources.Scripts.GameObjects.Enums;
using Assets.Resources.Scripts.GameObjects.Shop;
using Assets.Resources.Scripts.MiniQuest;
using Assets.Resources.Scripts.SaveLoad;
using Assets.Resources.Scripts.Utils;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using UnityEngine.Purchasing.Security;

namespace CompleteProject
{
	/// <summary>
	/// Unity IAP listener. The controller and extensions are static, so a later Purchaser finds
	/// them set and its Start skips initialization.
	/// </summary>
	public class Purchaser : MonoBehaviour, IStoreListener
	{
		/// <summary>
		/// Credit for money1. The other packs use literal amounts in ProcessPurchase.
		/// </summary>
		public static int MIN_BUY_ESSENCE_AMOUNT = 100;

		// Unity IAP objects 
		private static IStoreController m_StoreController;          // The Unity Purchasing system.
		private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

		/// <summary>
		/// getProductTitle cuts the store title at the first occurrence of this text.
		/// </summary>
		private const string CUT_OF_SYMBOL = "шт";

		void Start()
		{
			// If we haven't set up the Unity Purchasing reference
			if (m_StoreController == null)
			{
				// Begin to configure our connection to Purchasing
				InitializePurchasing();
			}
		}

		/// <summary>
		/// These getters throw until OnInitialized has run, because m_StoreController is still
		/// null. An unknown ID also throws, because WithID returns null. The thrown exception
		/// carries only the item name.
		/// </summary>
		public static float getItemCost(PurchaseItems item)
		{
			try
			{
				// localizedPrice is a decimal and is cast to float for display.
				return (float) m_StoreController.products.WithID(item.ToString()).metadata.localizedPrice; 
			}
			catch (Exception e)
			{
				throw new Exception(item + " not defined! getItemCost");
			}

		}

		public static string getCurrency(PurchaseItems item)
		{
			try
			{
				string currencyCode = m_StoreController.products.WithID(item.ToString()).metadata.isoCurrencyCode;
				// BYN also shows "₽". Unlisted codes are shown as the raw ISO code, e.g. "GBP".
				switch(currencyCode)
				{
				case "RUB": return "₽";
				case "BYN": return "₽";
				case "USD": return "$";
				case "EUR": return "€";
				case "PLN": return "zł";
                case "UAH": return "₴";
				default: return currencyCode;
				}
			}
			catch (Exception e)
			{
				throw new Exception(item + " not defined! getCurrency");
			}
		}

		public static string getProductTitle(PurchaseItems item)
		{
			try
			{
				string title = m_StoreController.products.WithID(item.ToString()).metadata.localizedTitle;
				try
				{
					// With the symbol present, the title is cut just before it, so any text in
					// front keeps its trailing space. Only when the symbol is absent is the fixed
					// suffix removed. A null title throws here, is logged, and is returned as
					// null.
					int indexPosision = title.IndexOf(CUT_OF_SYMBOL);
					if (indexPosision != -1)
						title = title.Substring(0, indexPosision);
					else
					{
						title = title.Replace("(Questomaniac - Текстовые Квесты)", string.Empty);
					}
				}
				catch (Exception e)
				{
					SimpleLogger.Error(e);
				}
				return title;
			}
			catch (Exception e)
			{
				throw new Exception(item + " not defined! getProductTitle");
			}
		}

		public static string getProductDescr(PurchaseItems item)
		{
			try
			{
				return m_StoreController.products.WithID(item.ToString()).metadata.localizedDescription;
			}
			catch (Exception e)
			{
				throw new Exception(item + " not defined! getProductDescr");
			}	
		}

		/// <summary>
		/// Every ID registered here must equal a PurchaseItems name, since all lookups use
		/// item.ToString(). A new pack needs a line here and a branch in ProcessPurchase.
		/// </summary>
		public void InitializePurchasing()
		{
			// If we have already connected to Purchasing ...
			if (IsInitialized())
			{
				// ... we are done here.
				return;
			}
			
			// Create a builder, first passing in a suite of Unity provided stores.
			ConfigurationBuilder build = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
			
			#region Игровая валюта

			build.AddProduct(PurchaseItems.money1.ToString(), ProductType.Consumable);
			build.AddProduct(PurchaseItems.money2.ToString(), ProductType.Consumable);
			build.AddProduct(PurchaseItems.money3.ToString(), ProductType.Consumable);
			build.AddProduct(PurchaseItems.money4.ToString(), ProductType.Consumable);
			build.AddProduct(PurchaseItems.money5.ToString(), ProductType.Consumable);
			#endregion
						
			// Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
			// and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
			UnityPurchasing.Initialize(this, build);
		}

		
		/// <summary>
		/// Both references are set together in OnInitialized, so either being null means
		/// initialization has not finished or has failed.
		/// </summary>
		private bool IsInitialized()
		{
			// Only say we are initialized if both the Purchasing references are set.
			return m_StoreController != null && m_StoreExtensionProvider != null;
		}

		public void BuyConsumable(PurchaseItems item)
		{
			// Buy the consumable product using its general identifier. Expect a response either 
			// through ProcessPurchase or OnPurchaseFailed asynchronously.
			BuyProductID(item.ToString());
		}

		void BuyProductID(string productId)
		{	
			// If Purchasing has been initialized ...
			if (IsInitialized())
			{
				// ... look up the Product reference with the general product identifier and the Purchasing 
				// system's products collection.
				Product product = m_StoreController.products.WithID(productId);
				
				// If the look up found a product for this device's store and that product is ready to be sold ... 
				if (product != null && product.availableToPurchase)
				{
					// Failures in this method are only logged. The player sees nothing when the
					// store is not ready or the product is unavailable.
					Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));// ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
					m_StoreController.InitiatePurchase(product);
				}
				// Otherwise ...
				else
				{
					// ... report the product look-up failure situation  
					Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
				}
			}
			// Otherwise ...
			else
			{
				// ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
				// retrying initiailization.
				Debug.Log("BuyProductID FAIL. Not initialized.");
			}
		}


		// Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
		// Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
		public void RestorePurchases()
		{
			// If Purchasing has not yet been set up ...
			if (!IsInitialized())
			{
				// ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
				Debug.Log("RestorePurchases FAIL. Not initialized.");
				return;
			}
		    
			// If we are running on an Apple device ... 
			if (Application.platform == RuntimePlatform.IPhonePlayer || 
				Application.platform == RuntimePlatform.OSXPlayer)
			{
				// ... begin restoring purchases
				Debug.Log("RestorePurchases started ...");
				
				// Fetch the Apple store-specific subsystem.
				IAppleExtensions apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
				// Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
				// the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
				apple.RestoreTransactions((result) =>
				{
					// The first phase of restoration. If no more responses are received on ProcessPurchase then 
					// no purchases are available to be restored.
					Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
				});
			}
			else
			{
				// We are not running on an Apple device. No work is necessary to restore purchases.
				Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
			}
		}


		//  
		// --- IStoreListener
		//

		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			// Purchasing has succeeded initializing. Collect our Purchasing references.
			SimpleLogger.Log(Assets.Resources.Scripts.Utils.LogType.TRACE_DEBUG, "OnInitialized: PASS");
			
			// Overall Purchasing system, configured with products for this application.
			m_StoreController = controller;
			// Store specific subsystem, for accessing device-specific store features.
			m_StoreExtensionProvider = extensions;
		}


		public void OnInitializeFailed(InitializationFailureReason error)
		{
			// Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
			Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
		}

		/// <summary>
		/// The purchaser flag is saved before any credit. Money is credited only when pausingScene
		/// is ShopScene or QuestScene. In any other scene the flag and the analytics event still
		/// happen, but nothing is credited.
		/// </summary>
		void giveMoney(int amount)
		{
			SaveLoader.savePlayerPref(PrefsEnum.PURCHASING_PLAYER, true);
			if (SceneControl.pausingScene == TScenes.ShopScene)
			{
				AwardControl.awardPlayer("Shop", "Приятной игры! Ваша поддержка очень важна для нас.", amount);
				ShopControl.updateMoneyText();

			}
			else if (SceneControl.pausingScene == TScenes.QuestScene)
			{
				GameControl.addMoney(amount);
				MQR.instance.showContinueQuestOffer(false);
			}
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			// "number" carries the amount credited, e.g. "300" for money2.
			parameters.Add("number",amount.ToString());
			AnalyticsClient.sendEvent(EventEnum.IN_APP_PURCHASE, parameters);
		}

		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
		{
			// This stays true unless Validate throws IAPSecurityException. Other exception types
			// escape ProcessPurchase. Every path that returns gives Complete, so the store will
			// not deliver this purchase again on the next launch.
			bool validPurchase = true; // Presume valid for platforms with no R.V.

			// The validator checks receipts against the tangle data and Application.identifier, so
			// a receipt issued for another bundle ID fails.
			CrossPlatformValidator validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);

			try
			{
				// On Google Play, result has a single product ID.
				// On Apple stores, receipts contain multiple products.
				// The validating of Apple and Google receipts return null when run in the Editor, even if the
				// set-up of AppleTangle and GooglePlayTangle have been correctly finished.
				validator.Validate(args.purchasedProduct.receipt);
			}
			catch (IAPSecurityException e)
			{
				// Bad receipt.
				//If the validation is failed, you should not give the purchased product to the player.
				// Production validation code uses C# exceptions to flag errors in the data received from the Stores.
				// This code will catch IAPSecurityException which indicates unreconcilable validation failures.
				// Validation errors should be handled by falling back to some other mechanism to validate your transactions, or blocking your service to the user.
				// Depending on your application's size and complexity, you may wish to perform all verification on your own server via web services or other mechanisms instead.
				int eventNameInd = (int) EventEnum.INCORRECT_IN_APP_PURCHASE;
				Dictionary<string, string> parameters = new Dictionary<string, string>();
				// The whole receipt string goes into the analytics parameter.
				parameters.Add("failed", "Invalid receipt: " + args.purchasedProduct.receipt);
				AnalyticsClient.sendEvent((EventEnum)eventNameInd, parameters);
				validPurchase = false;
			}


			if (validPurchase)
			{
				// IDs are compared ordinally with the enum names. Credits are money1 100, money2
				// 300, money3 550, money4 1200, money5 2500. An ID matching none of these credits
				// nothing and logs nothing.
				if (string.Equals(args.purchasedProduct.definition.id, PurchaseItems.money1.ToString(), System.StringComparison.Ordinal))
				{
					Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
					// The consumable item has been successfully purchased, add 100 coins to the player's in-game score.
					giveMoney(MIN_BUY_ESSENCE_AMOUNT);
				}
				else if (string.Equals(args.purchasedProduct.definition.id, PurchaseItems.money2.ToString(), System.StringComparison.Ordinal))
				{
					Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
					giveMoney(300);
				}
				else if (string.Equals(args.purchasedProduct.definition.id, PurchaseItems.money3.ToString(), System.StringComparison.Ordinal))
				{
					Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
					giveMoney(550);
				}
				else if (string.Equals(args.purchasedProduct.definition.id, PurchaseItems.money4.ToString(), System.StringComparison.Ordinal))
				{
					Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
					giveMoney(1200);
				}
				else if (string.Equals(args.purchasedProduct.definition.id, PurchaseItems.money5.ToString(), System.StringComparison.Ordinal))
				{
					Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
					giveMoney(2500);
				}

			}
			else
			{
				SimpleLogger.Error(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
			}

			// Return a flag indicating wither this product has completely been received, or if the application needs 
			// to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
			// saving purchased products to the cloud, and when that save is delayed. 
			return PurchaseProcessingResult.Complete;
		}


		/// <summary>
		/// The store-specific ID is logged here, not the general product ID.
		/// </summary>
		public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
		{
			// A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
			// this reason with the user to guide their troubleshooting actions.
			Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
			                        product.definition.storeSpecificId, failureReason));
		}
	}
}
