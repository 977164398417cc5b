/*
 * Keeps a map from product id to ProductInfo and bridges in-app purchases to native Android code
 * through static calls on a Java class; the iOS branches are empty. Callers first register
 * products with AddProductInfo. RequestAllProductInfos then sends every registered id to native
 * code as a JSON array. Native replies come back as JSON strings: OnProductInfoResult fills in, or
 * creates, the matching map entry, and OnPurchaseProductResult looks the entry up and invokes the
 * purchase delegate. Awake registers the GameObject name with the native singleton so that these
 * replies can be delivered. On platforms other than iOS and Android, PurchaseItem reports
 * PurchaseTypePurchased at once.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SSUnityGameLib
{
    public class SSUnityGameIAP : SSUnitySingleton<SSUnityGameIAP>
    {
        /// <summary>
        /// OnPurchaseProductResult casts the native integer purchaseType to this enum, so the order
        /// matters: None=0, Purchased=1, Restored=2, Failed=3, FailedByHack=4.
        /// </summary>
        public enum PurchaseType
        {
            PurchaseTypeNone = 0,
            PurchaseTypePurchased,
            PurchaseTypeRestored,
            PurchaseTypeFailed,
            PurchaseTypeFailedByHack,
        };

        /// <summary>
        /// PurchaseItem casts this to int when passing it to native code, so the explicit values 1
        /// and 2 are what native code sees.
        /// </summary>
        public enum ItemType
        {
            ItemTypeNone = 0,
            ItemTypeConsumable = 1,
            ItemTypeNonConsumable = 2,
        };

        /// <summary>
        /// The price fields stay strings exactly as received in the native JSON. Every field starts
        /// null except available (false) and itemType (ItemTypeNone).
        /// </summary>
        public class ProductInfo{
            public string productId;
            public string title;
            public string readablePrice;
            public string valuePrice;
            public string currencyCode;
            public string countryCode;
            public ItemType itemType;

            public bool available;

            public ProductInfo(){
                available = false;
                itemType = ItemType.ItemTypeNone;
            }


            /// <summary>
            /// Used for log output. It leaves out itemType and available.
            /// </summary>
            public override string ToString()
            {
                return string.Format("[ProductInfo] productId:{0}, title:{1}, readablePrice:{2}, valuePrice:{3}, currencyCode:{4}, countryCode:{5}", productId, title, readablePrice, valuePrice, currencyCode, countryCode);
            }
        };

        public delegate void deleOnRestoreProductResult(List<string> ids, PurchaseType type);

        public deleOnRestoreProductResult SetOnRestoreProductResult;

        public delegate void deleOnPurchaseProductResult(ProductInfo pi, PurchaseType type);

        public deleOnPurchaseProductResult SetOnPurchaseProductResult;

        /// <summary>
        /// Keyed by productId. AddProductInfo, the product-info callback and the purchase callback
        /// all share this map, and nothing in this class removes entries from it.
        /// </summary>
        Dictionary<string, ProductInfo> mProductInfoMap = new Dictionary<string, ProductInfo>();

        /// <summary>
        /// The first registration wins: adding a duplicate productId leaves the existing entry
        /// untouched, including any fields already filled in by native results. A null productId
        /// throws from the Dictionary.
        /// </summary>
        public void AddProductInfo(ProductInfo pi)
        {
            if(mProductInfoMap.ContainsKey(pi.productId) == false)
            {
                mProductInfoMap.Add(pi.productId, pi);
            }

            if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
            }
        }


        /// <summary>
        /// Only ids already in the map are requested, so AddProductInfo must be called first. An
        /// empty map sends "[]".
        /// </summary>
        public void RequestAllProductInfos()
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                RequestProductInfos( new List<string>(mProductInfoMap.Keys) );
            }
        }

        /// <summary>
        /// On Android, returns the stored validation JSON from the native class. On all other
        /// platforms it returns an empty string.
        /// </summary>
        public string GetLatestPurchaseReceipt()
        {
            if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                using (AndroidJavaClass jc = new AndroidJavaClass("kr.co.zaldevik.SSGameIAP"))
                {
                    return jc.CallStatic<string>("getLatestPurchaseValidationJson");
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// For an unknown id, logs the id and returns null, so callers must be ready for null.
        /// </summary>
        public ProductInfo GetProductInfo(string productId)
        {
            ProductInfo pi = null;
            if( mProductInfoMap.TryGetValue(productId, out pi) )
            {
                return pi;
            }

			Debug.Log ( string.Format("unknown inapp id : {0}", productId ) );
            return null;
        }

        /// <summary>
        /// Works as an upsert: a product native code reports without prior registration still gets
        /// an entry, so a later purchase result for it can be matched. Text that does not parse is
        /// ignored. itemType and available are not touched here.
        /// </summary>
        public void OnProductInfoResult(string json)
        {
            try {
                JObject jsonobj = JObject.Parse(json);
                string productId = jsonobj["productId"].Value<string>();

                ProductInfo pi = null;
                if( mProductInfoMap.TryGetValue(productId, out pi) == false ){
                    pi = new ProductInfo();
                    pi.productId = productId;
                    mProductInfoMap.Add(productId, pi);
                }

                pi.title = jsonobj["title"].Value<string>();
                pi.readablePrice = jsonobj["readablePrice"].Value<string>();
                pi.valuePrice = jsonobj["valuePrice"].Value<string>();
                pi.currencyCode = jsonobj["currencyCode"].Value<string>();
                pi.countryCode = jsonobj["countryCode"].Value<string>();

                Debug.Log(pi.ToString());

            }
            catch (Newtonsoft.Json.JsonReaderException) {
            }

        }

        

        public void OnPurchaseProductResult(string json)
        {
            try
            {
                JObject jsonobj = JObject.Parse(json);

                // productId is optional in the payload and stays empty if it is absent.
                // purchaseType is read as a required field.
                string productId = string.Empty;
                JToken pidToken;
                if( jsonobj.TryGetValue("productId", out pidToken) ){
                    productId = pidToken.Value<string>();
                }

                // Cast straight to PurchaseType, so for example 3 becomes PurchaseTypeFailed.
                int purchaseType = jsonobj["purchaseType"].Value<int>();

                ProductInfo pi = null;
                // If the id is missing or not in the map, handlers are still notified, but with a
                // null ProductInfo, so they must handle null.
                if (string.IsNullOrEmpty(productId) == false && mProductInfoMap.TryGetValue(productId, out pi) )
                {
                    if(SetOnPurchaseProductResult != null)
                    {
                        SetOnPurchaseProductResult(pi, (PurchaseType)purchaseType);
                    }
                }
                else
                {
					Debug.Log ( string.Format("Unknown ProductInfo:{0}", productId ) );
                    if(SetOnPurchaseProductResult != null)
                    {
                        SetOnPurchaseProductResult(null, (PurchaseType)purchaseType);
                    }
                }
            }
            catch (Newtonsoft.Json.JsonReaderException)
            {
            }
        }

        public void OnRestoreProductCompleted()
        {
        }

        private void Awake()
        {
            SetUnityListener(this.gameObject);
        }


        /// <summary>
        /// For example, keys {"gem_10","gem_50"} serialize to ["gem_10","gem_50"], and that single
        /// string is passed to native code.
        /// </summary>
        public void RequestProductInfos(List<string> keys)
        {
            string pids_json = JsonConvert.SerializeObject(keys);

            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                using (AndroidJavaClass jc = new AndroidJavaClass("kr.co.zaldevik.SSGameIAP"))
                {
                    jc.CallStatic("requestProducts", pids_json);
                }
            }
        }

        /// <summary>
        /// Same lookup as in the coupon class, through sharedInstance. Only the class handle is
        /// disposed.
        /// </summary>
        AndroidJavaObject getAndroidInstance()
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("kr.co.zaldevik.ssgamelib.unity.SSUnityGameIAP"))
            {
                return jc.CallStatic<AndroidJavaObject>("sharedInstance");
            }
        }

        /// <summary>
        /// Native callbacks are addressed by this GameObject name, which is captured at Awake.
        /// </summary>
        void SetUnityListener(GameObject go)
        {
            string go_name = go.name;
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                AndroidJavaObject jo = this.getAndroidInstance();
                jo.Call("setUnityListener", go_name);
            }
        }

        /// <summary>
        /// Shorthand for the full overload with purchaseId 0 and checkReceipt true.
        /// </summary>
        public void PurchaseItem(string productId, string title, string price, ItemType itemType)
        {
            PurchaseItem(productId, title, price, itemType, 0, true);
        }

        public void PurchaseItem(string productId, string title, string price, ItemType itemType, ulong purchaseId, bool checkReceipt)
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                using (AndroidJavaClass jc = new AndroidJavaClass("kr.co.zaldevik.SSGameIAP"))
                {
                    // The outcome is delivered later through OnPurchaseProductResult, not through
                    // this call.
                    bool ret = jc.CallStatic<bool>("purchaseItemInternal", productId, title, price, (int)itemType);
                }
            }
            else
            {
				Debug.Log ( string.Format("SSUnityGameLocalPush.PurchaseItem({0},{1},{2},{3}", productId, title, price, itemType) );

                // Outside Android and iOS, reports success at once. pi is null if the id was never
                // registered.
                ProductInfo pi = this.GetProductInfo(productId);
                if(SetOnPurchaseProductResult != null )
                {
                    SetOnPurchaseProductResult(pi, PurchaseType.PurchaseTypePurchased);
                }
            }
        }

        public void RestoreNonConsumableItems()
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                // Results of a restore are expected back through the native listener, not from
                // this call.
                using (AndroidJavaClass jc = new AndroidJavaClass("kr.co.zaldevik.SSGameIAP"))
                {
                    jc.CallStatic("restoreNonConsumableItems");
                }
            }
            else
            {
				Debug.Log ( string.Format("SSUnityGameLocalPush.RestoreNonConsumableItems()") );
            }
        }

        public void RestoreConsumableItems()
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                using (AndroidJavaClass jc = new AndroidJavaClass("kr.co.zaldevik.SSGameIAP"))
                {
                    jc.CallStatic("restoreConsumableItems");
                }
            }
            else
            {
				Debug.Log ( string.Format("SSUnityGameLocalPush.RestoreConsumableItems()") );
            }
        }

        /// <summary>
        /// Returns an empty string on every path. On Android it also asks native code to clear the
        /// stored validation JSON.
        /// </summary>
        public string ClearLatestPurchaseReceipt()
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                using (AndroidJavaClass jc = new AndroidJavaClass("kr.co.zaldevik.SSGameIAP"))
                {
                    jc.CallStatic("clearLatestPurchaseValidationJson");
                }
            }
            return string.Empty;
        }



        public void FinishTransaction()
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                using (AndroidJavaClass jc = new AndroidJavaClass("kr.co.zaldevik.SSGameIAP"))
                {
                }
            }

        }

		public void RestoreTransaction(){
			if (Application.platform == RuntimePlatform.IPhonePlayer) {
			}
		}

    }
}
