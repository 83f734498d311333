namespace GoogleMobileAds.Api
{
    /// <summary>
    /// The resolution type for in app purchase processing.
    /// </summary>
    public enum PurchaseResolutionType
    {
        /// <summary>
        /// The purchase has fatally failed and cannot be completed. If this value is set, a purchase
        /// record must have been previously set on the purchase reported to the mediation network.
        /// </summary>
        Failure,

        /// <summary>
        /// The purchase has completed successfully. If this value is set, a valid purchase record
        /// must have been previously set on the purchase reported to the mediation network.
        /// </summary>
        Success,

        /// <summary>
        /// The purchase was not tracked by our server. This value will indicate that the mediation network
        /// should defer processing of the purchase to another purchase processor (if available).
        /// </summary>
        Cancelled,

        /// <summary>
        /// The purchase has a productId that is not defined in the mobile application's developer console.
        /// If this value is set, a purchase record must have been previously set on the purchase reported to
        /// the mediation network.
        /// </summary>
        InvalidProduct
    }
}
