namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Processor to be implemented the client developer for purchase validation
    /// </summary>
    public interface ICustomInAppPurchaseProcessor
    {
        /// <summary>
        /// Process the "ICustomInAppPurchase" this is expected to be completed synchronously
        /// </summary>
        /// <param name="purchase">Custom In App purchase object</param>
        void ProcessInAppPurchase(ICustomInAppPurchase purchase);
    }
}
