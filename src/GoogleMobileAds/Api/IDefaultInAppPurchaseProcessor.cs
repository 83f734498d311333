namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Default processor for in app purchases.  
    /// </summary>
    public interface IDefaultInAppPurchaseProcessor
    {
        /// <summary>
        /// Callback to Manage purchase after completion.
        /// </summary>
        /// <param name="result">The result of the purchase</param>
        void ProcessCompletedInAppPurchase(IInAppPurchaseResult result);

        /// <summary>
        /// Check if purchase with sku is a valid purchase.
        /// </summary>
        /// <param name="sku">The product ID eg "com.example.com.iap1"</param>
        /// <returns>True if vendor recognizes the productId as valid</returns>
        bool IsValidPurchase(string sku);

        /// <summary>
        /// Android Public base 64 encoded public key to be used for verification of receipts.
        /// </summary>
        string AndroidPublicKey { get;}
 
    }
}
