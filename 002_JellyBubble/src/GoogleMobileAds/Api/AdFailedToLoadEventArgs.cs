using GoogleMobileAds.Common;
using System;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Args for OnAdFailedToLoad event.
    /// </summary>
    public class AdFailedToLoadEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        public string Message { get; set; }
    }
}
