namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Custom In App Purchase
    /// </summary>
    public interface ICustomInAppPurchase
    {
        /// <summary>
        /// In app purchase product id
        /// </summary>
        string ProductId { get; }

        /// <summary>
        /// Method to record resolution on whether a used was granted a reward after a video was displayed.
        /// For IAPs this should be called after receipt validation (client side).
        /// </summary>
        /// <param name="resolution">resolution to record</param>
        void RecordResolution(PurchaseResolutionType resolution);
    }
}
