namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Enumerates available genders.
    /// </summary>
    public enum Gender
    {
        /// <summary>
        /// Represents unknown gender.
        /// </summary>
        Unknown,

        /// <summary>
        /// Represents male gender.
        /// </summary>
        Male,

        /// <summary>
        /// Represents female gender.
        /// </summary>
        Female
    }
}
