/*
 * String keys that name values supplied by the SDK.
 */
namespace Foundation.Sdk
{
    public static class SdkValueProvider
    {
        /// <summary>
        /// Each constant uses nameof, so its value equals its own name; for example,
        /// LanguageCodeIso2 holds "LanguageCodeIso2". Renaming a constant therefore also changes
        /// the key string that consumers see.
        /// </summary>
        public const string LanguageCodeIso2 = nameof(LanguageCodeIso2);
        public const string DeviceId = nameof(DeviceId);
        public const string IsTrafficDiverted = nameof(IsTrafficDiverted);
        public const string BlockFilterState = nameof(BlockFilterState);
        public const string SubscriptionStatus = nameof(SubscriptionStatus);
        public const string TimeZone = nameof(TimeZone);
        public const string IsPremiumSubscription = nameof(IsPremiumSubscription);
        public const string ActiveAccessToken = nameof(ActiveAccessToken);
        public const string ActiveAuthState = nameof(ActiveAuthState);
        public const string IsTestEnvironment = nameof(IsTestEnvironment);
    }
}
