/*
 * Connects a native Android coupon page to Unity. Awake registers this GameObject's name with the
 * native coupon singleton, and that name is how native results reach OnCouponClosed and
 * OnCouponUsed, which hand them on to the assignable delegates. ShowCouponPage opens the page with
 * a URL and the device's current UTC offset. On iOS and other platforms the calls do nothing.
 */
using UnityEngine;
using System;
using Newtonsoft.Json.Linq;

namespace SSUnityGameLib
{
    public class SSUnityGameCoupon : SSUnitySingleton<SSUnityGameCoupon>
    {
        //-------------------------------------------------------
        //   Delegate
        //-------------------------------------------------------
        //called when coupon page is closed
        public delegate void deleClosed();
        public deleClosed SetOnClosed;

        public delegate void deleCouponUsed(bool isSucc, string couponId);
        public deleCouponUsed SetOnCouponUsed;

        /// <summary>
        /// The listener is registered as soon as the component wakes, so it is in place before any
        /// coupon page can be shown. The name is read once here.
        /// </summary>
        void Awake() 
	    {
            SetUnityListener(this.gameObject);
        }

        /// <summary>
        /// Fetches the native singleton through its static sharedInstance on every call. The using
        /// block disposes only the class handle, not the returned object.
        /// </summary>
        private AndroidJavaObject getAndroidInstance()
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("kr.co.zaldevik.ssgamelib.unity.SSUnityGameCoupon"))
            {
                return jc.CallStatic<AndroidJavaObject>("sharedInstance");
            }
        }

        //-------------------------------------------------------
        //   Public interface
        //-------------------------------------------------------
        private void SetUnityListener(GameObject go)
        {
            string go_name = go.name;
            if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                AndroidJavaObject jo = this.getAndroidInstance();
                jo.Call("setUnityListener", go_name);
            }
        }

        //called when coupon page is closed
        public void OnCouponClosed()
        {
            // With no handler assigned, the close notification is simply dropped.
            if (SetOnClosed == null)
                return;

            SetOnClosed();
        }

        /// <summary>
        /// Expects JSON such as {"itemId":"gem100","isSucc":true}. If the text does not parse, the
        /// catch swallows the error and no callback fires.
        /// </summary>
        public void OnCouponUsed(string jsonstr)
        {
            try
            {
                JObject jsonobj = JObject.Parse(jsonstr);
                string itemId = jsonobj["itemId"].Value<string>();
                bool isSucc = jsonobj["isSucc"].Value<bool>();

                if (SetOnCouponUsed != null)
                {
                    SetOnCouponUsed(isSucc, itemId);
                }
            }
            catch (Newtonsoft.Json.JsonReaderException)
            {
            }
        }

        //-------------------------------------------------------
        //   Public interface
        //-------------------------------------------------------
        public void ShowCouponPage(string url, params string[] args)
        {


            // Whole seconds from local time now. For example, UTC+9 gives 32400 and UTC-5:30 gives
            // -19800. The value is sent as a string.
            int timezone_offset_seconds = (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalSeconds;
            string timezone_offset = timezone_offset_seconds.ToString();
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {              
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                AndroidJavaObject jo = this.getAndroidInstance();

                // When there are no extra arguments, the two-argument call is made, so the native
                // method receives only the url and the offset.
                if (args == null || args.Length == 0)
                {
                    jo.Call("showCouponPage", url, timezone_offset);
                }
                else
                {
                    // Extra string args are passed as a single string array after the URL
                    // and offset.
                    jo.Call("showCouponPage", url, timezone_offset, args);
                }
            }
            else
            {
            }
        }
    }
}
