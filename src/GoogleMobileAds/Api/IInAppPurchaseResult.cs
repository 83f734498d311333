namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Represents a purchase that has been validated and completed by Google Play
    /// </summary>
    public interface IInAppPurchaseResult
    {

        /// <summary>
        /// The inapp purchase product Id.  
        /// </summary>
        /// <remarks>
        /// This is the same ProductId that was sent to the Google Play billing library
        /// </remarks>
        string ProductId { get; }

        /// <summary>
        /// Signal to Google Play that the purchase was successfully processed.
        /// </summary>
        void FinishPurchase();
    }
}
