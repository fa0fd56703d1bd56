using Newtonsoft.Json;

#nullable enable

namespace Foundation.ErrorTracking.AppCenter.Model
{
    /// <summary>"device" property definition in "common schema log".</summary>
    sealed record Device
    {
        /// <summary>
        /// The SDK identifier and version.
        /// </summary>
        [JsonProperty("sdkName")]
        public string? SdkName { get; init; }

        /// <summary>
        /// The SDK identifier and version.
        /// </summary>
        [JsonProperty("sdkVersion")]
        public string? SdkVersion { get; init; }

        /// <summary>
        /// The device model as it is known to the end user.
        /// </summary>
        [JsonProperty("model")]
        public string? Model { get; init; }

        /// <summary>
        /// The device manufacturer.
        /// </summary>
        [JsonProperty("oemName")]
        public string? OemName { get; init; }

        /// <summary>
        /// The OS name.
        /// </summary>
        [JsonProperty("osName")]
        public string? OsName { get; init; }

        /// <summary>
        /// The OS version.
        /// </summary>
        [JsonProperty("osVersion")]
        public string? OsVersion { get; init; }

        /// <summary>
        /// The OS build.
        /// </summary>
        [JsonProperty("osBuild")]
        public string? OsBuild { get; init; }

        /// <summary>
        /// The level of the API that is exposed to applications on top
        /// of the OS. This is needed in addition to the OS version
        /// because multiple versions of the OS can expose the same API
        /// level, and it is easier to add support for a new OS version
        /// by simply checking against the API level.
        /// </summary>
        [JsonProperty("osApiLevel")]
        public int? OsApiLevel { get; init; }

        /// <summary>
        /// The language code of the locale used on the device following
        /// the pattern ISO 639-1 Alpha-2 with the potional territory
        /// part separated with a dash from the language.
        /// For customers not using a managment library, system call
        /// and language code mapping examples are available [here](https://install.mobile.azure.com/docs/troubleshooting/segment-your-users-in-analytics.html#device-locale)
        /// alongside documentation to apply custom modifications for
        /// more specific grouping.
        /// </summary>
        [JsonProperty("locale")]
        public string? Locale { get; init; }

        /// <summary>
        /// Timezone difference from UTC at the time of event being factory-created.
        /// For customers not using a managment library, system call and
        /// timezone offset in minutes mapping examples are available [here](https://install.mobile.azure.com/docs/troubleshooting/segment-your-users-in-analytics.html#timezone)
        /// which also explain the workaround if a negative zero minutes
        /// shows up on the device.
        /// </summary>
        [JsonProperty("timeZoneOffset")]
        public int TimeZoneOffset { get; init; }

        /// <summary>
        /// The app's current screen resolution in string format "HIGHTxWIDTH"
        /// based on the device's orientation at the time the log factory
        /// was invoked.
        /// </summary>
        [JsonProperty("screenSize")]
        public string? ScreenSize { get; init; }

        /// <summary>
        /// The application's version. The app version ought to be available
        /// from the platform-specific metadata of the executable (apk/ipa).
        /// </summary>
        [JsonProperty("appVersion")]
        public string? AppVersion { get; init; }

        /// <summary>
        /// The app's build string uniquely identifying the package version.
        /// The app's build number ought to be available from the platf
        /// orm-specific metadata of the pacakge (debian/rpm/apk/ipa/appx).
        /// </summary>
        [JsonProperty("appBuild")]
        public string? AppBuild { get; init; }

        /// <summary>
        /// The bundle identifier, package identifier, or namespace, depending
        /// on what the individual plattforms use, .e.g com.microsoft.example
        /// for iOS and Andrid but net.example.MobileApp on UWP.
        /// </summary>
        [JsonProperty("appNamespace")]
        public string? AppNamespace { get; init; }

        /// <summary>
        /// ISO country code in format ISO 3166-1 Alpha-2 where you can get
        /// it on iOS by using carrierCountryCode method from CTCarrier class
        /// and on Android can be derived from network-country-iso method of TelephonyManager.
        /// </summary>
        [JsonProperty("carrierCountry")]
        public string? CarrierCountry { get; init; }
    }
}
