using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloverLib
{
    /// <summary>
    /// 인앱결제 클래스
    /// </summary>
    public class CloverIAP : SSUnityGameLib.SSUnitySingleton<CloverIAP>
    {
        //!< 인앱결제 요청 결과 콜백 함수 원형
        public delegate void deleOnPurchaseProductResult(ProductInfo pi, string receipt, string signature, PurchaseType type, int response, string desc);
        //!< onPurchaseResult 콜백 설정 함수
        public deleOnPurchaseProductResult SetOnPurchaseProductResult = null;

        //!< 인앱결제 상품 복구 요청 결과 콜백 함수 원형.
        public delegate void deleOnRestoreProductResult(List<string> ids, PurchaseType type);
        //!< onRestoreProductResult 콜백 설정 함수
        public deleOnRestoreProductResult SetOnRestoreProductResult = null;


        //!< 요청한 모든 상품 정보가 저장되어있는 딕셔너리
        Dictionary<string, ProductInfo> mProductInfoMap = new Dictionary<string, ProductInfo>();

        //! 아이템 타입
        public enum ItemType
        {
            ItemTypeNone = 0,
            ItemTypeConsumable,//!< 소모성
            ItemTypeNonConsumable,//!< 비소모성
        }

        //! 구매 타입
        public enum PurchaseType
        {
            PurchaseTypeNone,
            PurchaseTypePurchased,//!< 구매 성공
            PurchaseTypeRestored,//!< 구매 보원 성공
            PurchaseTypeFailed,//!< 구매 실패
            PurchaseTypeFailedByHack,//!< 해킹으로 인한 구매 실패
            PurchaseTypeFailedByInvalidJson,//!< 부적합한 Json으로 인한 구매 실패
            PurchaseTypeFailedByInvalidPurchaseId,
            PurchaseTypeFailedByInvalidProduct,
            PurchaseTypeFailedByStore,
            PurchaseTypeFailedByConsume
        }

        //! 결재된 아이템 정보
        public class ProductInfo
        {
            public string productId;//!< 상품 아이디
            public string title;//!< 상품 제목
            public string readablePrice;//!< 국가별 상품 가격
            public string valuePrice;//!< 상품 가격
            public string currencyCode;//!< 화폐 코드
            public string countryCode;//!< 국가 코드
            public ItemType itemType;//!< 상품 타입 ItemType

            public bool available;

            //! 생성자
            public ProductInfo()
            {
                available = false;
                itemType = ItemType.ItemTypeNone;
            }

            //! ProductInfo 디버깅용 표시
            public override string ToString()
            {
                return string.Format("[ProductInfo] productId:{0}, title:{1}, readablePrice:{2}, valuePrice:{3}, currencyCode:{4}, countryCode:{5}",
                    this.productId,
                    this.title,
                    this.readablePrice,
                    this.valuePrice,
                    this.currencyCode,
                    this.countryCode);
            }
        }

        /**********
         * public *
         **********/

        /// <summary>
        /// 상품정보 요청시 데이터 목록에 추가해둔다.
        /// </summary>
        /// <param name="pi">inapp의 productId</param>
        public void AddProductInfo(ProductInfo pi)
        {
            // Only the first ProductInfo added for a productId is kept; a later call with the same
            // id is ignored, so its itemType or other fields never replace the stored ones.
            if (!this.mProductInfoMap.ContainsKey(pi.productId))
            {
                this.mProductInfoMap.Add(pi.productId, pi);
            }

            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
            }
        }//end of func


        /// <summary>
        /// 등록되어있는 InApp ID에 해당하는 상품 정보를 가져옴
        /// </summary>
        public void RequestAllProductInfos()
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                // Sends every registered id, including ones added by OnProductInfoResult, as one
                // JSON array of strings; with an empty map the plugin still receives "[]".
                this.RequestProductInfos(new List<string>(this.mProductInfoMap.Keys));
            }
        }//end of func


        /// <summary>
        /// 구매 영수증을 가져온다.
        /// </summary>
        public string GetLatestPurchaseReceipt()
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
            }
            return string.Empty;

        }//end of func

        /// <summary>
        /// productID를 이용해서 저장해둔 정보 가져오기.
        /// </summary>
        public ProductInfo GetProductInfo(string productId)
        {
            ProductInfo pi = null;

            if (this.mProductInfoMap.TryGetValue(productId, out pi))
            {
                return pi;
            }
            else
            {
                CloverLog.Log(string.Format("unknown inapp id : {0}", productId));
            }

            return null;

        }//end of func


        /// <summary>
        /// InApp정보를 요청해놨다가 콜백결과
        /// </summary>
        public void OnProductInfoResult(string json)
        {
            try
            {
                JObject jobj = JObject.Parse(json);
                // A missing productId key throws here and the whole result is dropped by the empty
                // catch, so no entry is created or updated.
                string productId = jobj["productId"].Value<string>();
                ProductInfo pi = null;
                // Results for ids never registered through AddProductInfo are still stored, with
                // itemType left as ItemTypeNone and available left false.
                if (!this.mProductInfoMap.TryGetValue(productId, out pi))
                {
                    pi = new ProductInfo();
                    pi.productId = productId;

                    this.mProductInfoMap.Add(productId, pi);
                }

                // The fields are assigned one by one, so if a later key is missing the exception
                // leaves the earlier fields already updated on the stored entry.
                pi.title = jobj["title"].Value<string>();
                pi.readablePrice = jobj["readablePrice"].Value<string>();
                pi.valuePrice = jobj["valuePrice"].Value<string>();
                pi.currencyCode = jobj["currencyCode"].Value<string>();
                pi.countryCode = jobj["countryCode"].Value<string>();

                //디버깅 로그 확인.
                CloverLog.Log(pi.ToString());
            }
            catch (System.Exception)
            {
            }


        }//end of func


        /// <summary>
        /// 인앱결제 요청할 경우
        /// </summary>
        public void OnPurchaseProductResult(string json)
        {
            string receipt = string.Empty;
            string signature = string.Empty;
            string desc = string.Empty;
            int response = 0;
            try
            {
                // Any exception from here on is reported to the callback as
                // PurchaseTypeFailedByInvalidJson, with the raw json passed in the receipt
                // argument.
                JObject jobj = JObject.Parse(json);


                //결제 제품ID와 PiurchaseType은 정보가 제대로 들어오기 위해서는
                //처음 인앱결제 요청시에 AddProduct로 저장해둔 것으로 맵핑해서 뽑아내야 한다.
                string PID = string.Empty;

                //* 결재 타입 (보패된거, 구매된거, 구매실패 등등)
                int purchaseType = jobj["purchaseType"].Value<int>();
                // Every field except purchaseType is optional and keeps its empty or zero default
                // when absent; a missing purchaseType throws and takes the invalid-Json path.
                JToken token = null;
                if (jobj.TryGetValue("productId", out token))
                {
                    PID = token.Value<string>();
                }

                if (jobj.TryGetValue("signature", out token))
                {
                    signature = token.Value<string>();
                }

                if (jobj.TryGetValue("message", out token))
                {
                    desc = token.Value<string>();
                }

                if (jobj.TryGetValue("response", out token))
                {
                    response = token.Value<int>();
                }

                if (jobj.TryGetValue("receipt", out token))
                {
                    receipt = token.Value<string>();
                }


                ProductInfo info = null;
                // The callback only receives a ProductInfo for ids already in the map; an empty or
                // unknown id is reported as PurchaseTypeFailedByInvalidProduct with a null
                // ProductInfo, whatever purchaseType the store sent.
                if (!string.IsNullOrEmpty(PID) && this.mProductInfoMap.TryGetValue(PID, out info))
                {
                    if (this.SetOnPurchaseProductResult != null)
                    {
                        // The int from the plugin is cast straight to PurchaseType, so the
                        // plugin's numbering must match the enum's declaration order, counting
                        // from PurchaseTypeNone as 0.
                        this.SetOnPurchaseProductResult(info, receipt, signature, (PurchaseType)purchaseType, response, desc);
                    }
                }
                else
                {
                    CloverLog.Log(string.Format("Unknown ProductInfo:{0}", PID));

                    if (this.SetOnPurchaseProductResult != null)
                    {
                        // The original purchaseType number is appended to desc, because the type
                        // passed to the callback is replaced.
                        desc = string.Format("{0} purchaseType - {1}", desc, purchaseType);
                        this.SetOnPurchaseProductResult(null, receipt, signature, PurchaseType.PurchaseTypeFailedByInvalidProduct, response, desc);
                    }

                }
            }
            catch (System.Exception e)
            {
                if (this.SetOnPurchaseProductResult != null)
                {
                    desc = string.Format("{0} ExceptionLog - {1}", desc, e.ToString());
                    this.SetOnPurchaseProductResult(null, json, signature, PurchaseType.PurchaseTypeFailedByInvalidJson, response, desc);
                }
            }

        }//end of func


        /// <summary>
        /// 상품 복구 목록 완료 처리
        /// </summary>
        public void OnRestoreProductCompleted()
        {
        }//end of func


        /**********
         * event  *
         **********/

        //!< Awake : MonoBehaviour
        void Awake()
        {
            // Registers this GameObject's name with the Android plugin as the receiver of its
            // result messages, so the object's name must not change after Awake.
            this.SetUnityListener(this.gameObject);
        }//end of func


        /**********
         * private*
         **********/
        /// <summary>
        /// 지정한 InApp ID 목록에 해당하는 상품 정보를 요청함
        /// </summary>
        /// <param name="keys"></param>
        public void RequestProductInfos(List<string> keys)
        {
            string s = JsonConvert.SerializeObject(keys);
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
            }//end of if
            else if (Application.platform == RuntimePlatform.Android)
            {
                this.getAndroidInstance().Call("requestProducts", s);
            }

        }//end of func



        /// <summary>
        /// 안드로이드 전용 인스턴스 가져옴
        /// </summary>
        private AndroidJavaObject getAndroidInstance()
        {
            // The Java class handle is disposed after the call, but the returned shared instance
            // is not disposed by this method.
            using (AndroidJavaClass jc = new AndroidJavaClass("kr.co.zaldevik.clover.CloverIAP"))
            {
                return jc.CallStatic<AndroidJavaObject>("sharedInstance");
            }
        }

        /// <summary>
        ///  현재 gameobject=self의 gameobject instance를 입력으로 주어서 유니티 Listener로 활용 
        /// </summary>
        private void SetUnityListener(GameObject go)
        {
            string go_name = go.name;
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
            }//end of if
            else if (Application.platform == RuntimePlatform.Android)
            {
                this.getAndroidInstance().Call("setUnityListener", go_name);
            }
        }


        public void PurchaseItem(string productId, string title, string price, ItemType itemType)
        {
            // The short overload always sends purchaseId 0 and checkReceipt true.
            this.PurchaseItem(productId, title, price, itemType, 0, true);
        }

        /// <summary>
        /// 인앱 요청
        /// </summary>
        public void PurchaseItem(string productId, string title, string price, ItemType itemType, ulong purchaseId, bool checkReceipt)
        {
            //* IOS인경우
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
            }
            //* 안드로이드
            else if (Application.platform == RuntimePlatform.Android)
            {
                // Only productId and purchaseId reach the plugin; title, price, itemType and
                // checkReceipt are used only in the test path below.
                this.getAndroidInstance().Call("purchaseItem", productId, purchaseId.ToString());
            }
            else
            {
                //* 테스트용 이벤트 처리
                CloverLog.Log(string.Format("SSUnityGameLocalPush.PurchaseItem({0},{1},{2},{3}", productId, title, price, itemType));
                // Outside a device the purchase always succeeds at once with an empty receipt and
                // signature; an unregistered productId gives a null ProductInfo here.
                ProductInfo product = this.GetProductInfo(productId);
                if (this.SetOnPurchaseProductResult != null)
                {
                    this.SetOnPurchaseProductResult(product, string.Empty, string.Empty, PurchaseType.PurchaseTypePurchased, 0, string.Empty);
                }
            }


        }//end of func


        /// <summary>
        /// 영수증 정보 지우기
        /// </summary>
        public string ClearLatestPurchaseReceipt()
        {
            //* IOS인경우
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
            }
            //* 안드로이드
            else if (Application.platform == RuntimePlatform.Android)
            {
                // This calls a different Java class from getAndroidInstance, through a static
                // method.
                using (AndroidJavaClass jc = new AndroidJavaClass("kr.co.zaldevik.SSGameIAP"))
                {
                    jc.CallStatic("clearLatestPurchaseValidationJson");
                }
            }

            // Always returns an empty string on every platform.
            return string.Empty;

        }//end of func

        /// <summary>
        /// 상품 처리 완료
        /// </summary>
        public void FinishTransaction()
        {
            //* IOS인경우
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
            }
            //* 안드로이드
            else if (Application.platform == RuntimePlatform.Android)
            {
                // Asks the plugin to consume purchases; on other platforms this does nothing.
                this.getAndroidInstance().Call("processConsume");
            }

        }//end of func

        /// <summary>
        /// 상품 복원 요청
        /// </summary>
        public void RestoreTransaction()
        {
            //* IOS인경우
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
            }
            //* 안드로이드
            else if (Application.platform == RuntimePlatform.Android)
            {
                // Restore results are expected to come back through the listener set in Awake.
                this.getAndroidInstance().Call("requestGetPurchase");
            }

        }//end of func
    }
}
