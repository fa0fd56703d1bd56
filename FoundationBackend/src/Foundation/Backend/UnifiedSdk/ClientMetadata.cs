/*
 * Gathers product, hardware, locale and device values into one object, built from a product
 * instance, the computer system and a value provider catalog. Most values are copied once in the
 * constructor. Language, time zone, device hash and device id stay as value providers rather than
 * plain strings. Every property except the version, the platform string and the debug flag has a
 * public setter, so callers can replace those values after construction.
 */
namespace Foundation.Backend.UnifiedSdk
{
    using System;
    using System.Globalization;
    using System.Reflection;
    using Foundation.Common.Data;
    using Foundation.Common.Diagnostics;
    using Foundation.Common.Runtime;
    using Foundation.Sdk;
    using Annotations;

    public class ClientMetadata
    {
        /// <summary>
        /// Field initializers run before the constructor body, and the constructor then replaces
        /// this field, _timeZone and _deviceId with providers taken from the catalog.
        /// </summary>
        private IValueProvider<string> _languageCodeIso2 = ValueProvider.Create(CultureInfo.CurrentCulture.TwoLetterISOLanguageName);
        private IValueProvider<string> _deviceHash;
        private readonly Version _clientVersion;
        private IValueProvider<string> _timeZone = ValueProvider.Create(string.Empty);
        private string _productBrand;
        private string _partnerApiCarrierID;
        private string _hardwareManufacturer;
        private string _hardwareModel;
        /// <summary>
        /// This is evaluated again for each instance, because it is an instance field initializer
        /// that calls a static method.
        /// </summary>
        private readonly string _platformInfo = GetPlatformInfo();
        private IValueProvider<string> _deviceId = ValueProvider.Create<string>(string.Empty);

        /// <summary>
        /// Evaluated once for the type: it is true when a debugger is attached or when there is no
        /// managed entry assembly.
        /// </summary>
        private static readonly bool _isDebug = System.Diagnostics.Debugger.IsAttached || Assembly.GetEntryAssembly() == null;

        public ClientMetadata(IProductInstance product, IComputerSystem computerSystem, IValueProviderCatalog valueProviderCatalog)
        {
            Check.NotNull(product, nameof(product));
            Check.NotNull(computerSystem, nameof(computerSystem));
            Check.NotNull(valueProviderCatalog, nameof(valueProviderCatalog));

            DeviceHash = product.DeviceHash;
            _clientVersion = product.Version;
            ProductBrand = product.Brand;
            // The cast throws InvalidCastException if the product does not also implement
            // IStaticProductInfo.
            PartnerApiCarrierID = ((IStaticProductInfo)(product)).PartnerApiCarrierID;
            HardwareManufacturer = computerSystem.Manufacturer;
            HardwareModel = computerSystem.Model;
            // Each catalog lookup is passed the same second argument that the matching field
            // initializer uses.
            LanguageCodeIso2 = valueProviderCatalog.Get<string>("LanguageCodeIso2", CultureInfo.CurrentCulture.TwoLetterISOLanguageName);
            TimeZone = valueProviderCatalog.Get<string>("TimeZone", string.Empty);
            DeviceId = valueProviderCatalog.Get<string>("DeviceId", string.Empty);
        }

        public IValueProvider<string> LanguageCodeIso2
        {
            get { return _languageCodeIso2; }
            set { _languageCodeIso2 = value; }
        }

        public IValueProvider<string> DeviceHash
        {
            get { return _deviceHash; }
            set { _deviceHash = value; }
        }

        public Version ProductVersion
        {
            get { return _clientVersion; }
        }

        public IValueProvider<string> TimeZone
        {
            get { return _timeZone; }
            set { _timeZone = value; }
        }

        public string ProductBrand
        {
            get { return _productBrand; }
            set { _productBrand = value; }
        }

        public string PartnerApiCarrierID
        {
            get { return _partnerApiCarrierID; }
            set { _partnerApiCarrierID = value; }
        }

        public string HardwareManufacturer
        {
            get { return _hardwareManufacturer; }
            set { _hardwareManufacturer = value; }
        }

        public string HardwareModel
        {
            get { return _hardwareModel; }
            set { _hardwareModel = value; }
        }

        public string PlatformInfo
        {
            get { return _platformInfo; }
        }

        public IValueProvider<string> DeviceId
        {
            get { return _deviceId; }
            set { _deviceId = value; }
        }

        internal static bool IsDebug
        {
            get { return _isDebug; }
        }

        private static string GetPlatformInfo()
        {
            // ToString(3) keeps the major, minor and build parts, and it throws if the version has
            // no build component.
            string versionNumber = Environment.OSVersion.Version.ToString(3);
            string info = $"Android {versionNumber} {OsVersion.Architecture}";
            // The result is capped at 15 characters. With version 12.0.0, the prefix "Android
            // 12.0.0 " already fills all 15, so the architecture is cut off entirely.
            return info.Length <= 15 ? info : info.Substring(0, 15);
        }
    }
}
