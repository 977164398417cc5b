// Stands in for the device side of the Android billing plugin behind SSUnityGameIAP (Java classes
// "kr.co.zaldevik.SSGameIAP" and "kr.co.zaldevik.ssgamelib.unity.SSUnityGameIAP"), registered in
// UnityEngine.AndroidJavaObject.Devices by Register(). It answers as the plugin does, with
// SendMessage to the object the game named in setUnityListener:
//   requestProducts(ids as JSON)  OnProductInfoResult once for each asked product that the store
//                                 holds (AddProduct: a product as registered in the store's
//                                 console, with its price in US dollars)
//   purchaseItemInternal(id, title, price, type)
//                                 nobody pays here, so the purchase answers as a cancelled one
//                                 does: OnPurchaseProductResult, naming the product, Failed. Only a
//                                 test's own call (PurchasesSucceed = true) makes it Purchased.
// Nothing leaves the machine.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Devices
{
	public static class BillingDevice
	{
		public const string StoreClass = "kr.co.zaldevik.SSGameIAP";
		public const string PluginClass = "kr.co.zaldevik.ssgamelib.unity.SSUnityGameIAP";

		// The plugin's PurchaseType numbers (SSUnityGameIAP.PurchaseType).
		const int Purchased = 1;
		const int Failed = 3;

		// For tests only: the store's answer to a purchase is Purchased.
		public static bool PurchasesSucceed;

		// productId -> title, price in US dollars
		static readonly Dictionary<string, string[]> products = new Dictionary<string, string[]>();
		static string listener;

		public static void Register()
		{
			PurchasesSucceed = false;
			products.Clear();
			listener = null;
			AndroidJavaObject.Devices[PluginClass] = (method, args) =>
			{
				if (method == "setUnityListener")
					listener = (string)args[0];
				return null;
			};
			AndroidJavaObject.Devices[StoreClass] = (method, args) =>
			{
				switch (method)
				{
					case "requestProducts":
						foreach (string id in JsonConvert.DeserializeObject<List<string>>((string)args[0]))
							AnswerProduct(id);
						return null;
					case "purchaseItemInternal":
						string productId = (string)args[0];
						Console.Out.WriteLine("[billing] purchase of " + productId + " for " + args[2] + ": " + (PurchasesSucceed ? "paid" : "not paid"));
						Answer("OnPurchaseProductResult", new Dictionary<string, object> {
							{ "productId", productId },
							{ "purchaseType", PurchasesSucceed ? Purchased : Failed },
						});
						return true;
				}
				return null;
			};
		}

		public static void AddProduct(string productId, string title, string usdPrice)
		{
			products[productId] = new[] { title, usdPrice };
		}

		static void AnswerProduct(string productId)
		{
			string[] product;
			if (!products.TryGetValue(productId, out product))
				return;
			Answer("OnProductInfoResult", new Dictionary<string, object> {
				{ "productId", productId },
				{ "title", product[0] },
				{ "readablePrice", "$" + product[1] },
				{ "valuePrice", product[1] },
				{ "currencyCode", "USD" },
				{ "countryCode", "US" },
			});
		}

		static void Answer(string method, Dictionary<string, object> message)
		{
			if (listener != null)
				GameObject.Find(listener).SendMessage(method, JsonConvert.SerializeObject(message));
		}
	}
}
