#region Using Directives

using System;
using System.Diagnostics;
using System.Reflection;
using Foundation.Annotations;
using Foundation.Common.Data;
using Foundation.Common.Data.Persistence;
using Foundation.Common.Extensions;
using Foundation.Sdk;

#endregion

namespace Suite.Common
{
    /// <summary>
    /// Inherits the constant canonical name and adds identity values read once at construction from
    /// the entry assembly, the current process and the system data container.
    /// </summary>
    public sealed class SuiteProductInstance : SuiteStaticProductInfo, IProductInstance
    {
        #region Fields

        private readonly string _fullImageName;
        private readonly string _displayName;
        private readonly string _productName;
        private readonly string _alternativeCanonicalName;
        private readonly string _brand;
        private readonly string _alternativeBrand;
        private readonly Version _version;
        private readonly int _release;
        private readonly string _packageId;
        private readonly IValueProvider<string> _channel;
        private readonly IValueProvider<string> _serviceDiscoveryChannel;
        private readonly IValueProvider<string> _deviceHash;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SuiteProductInstance" /> class.
        /// </summary>
        /// <param name="dataContainerCatalog">The catalog holding relevant data containers.</param>
        public SuiteProductInstance(IDataContainerCatalog dataContainerCatalog)
        {
            Check.NotNull(dataContainerCatalog, nameof(dataContainerCatalog));

            // The entry assembly is null when started from unmanaged code, so fall back to this
            // library.
            var entryAssembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            using (var process = Process.GetCurrentProcess())
            {
                // MainModule may be null, and an empty string is stored then, so FullImageName is
                // never null.
                _fullImageName = process.MainModule?.FileName ?? "";

                // Display and product names share the assembly product attribute, with empty
                // string when it is missing.
                _displayName = entryAssembly.GetProductName() ?? "";
                _productName = entryAssembly.GetProductName() ?? "";

                _alternativeCanonicalName = "M";
                _brand = "";
                _alternativeBrand = "";

                // Each provider receives its own read of the stored channel, both taken at
                // construction. Later changes to the stored setting are not picked up.
                _channel = ValueProvider.Create(GetChannel(dataContainerCatalog));
                _serviceDiscoveryChannel = ValueProvider.Create(GetChannel(dataContainerCatalog));

                _version = entryAssembly.GetProductVersionShort();
                _release = entryAssembly.GetProductRelease();
                _packageId = "";

                // Device id is produced by the instance-id factory from a version stored in the
                // system data container, so it is shared by every user on the machine.
                _deviceHash = Foundation.Common.Security.Instance.InstanceIdFactory.CreateValueProvider(
                    "InstanceId",
                    Foundation.Common.Security.Instance.InstanceIdVersionFactory.CreateVersionProvider(
                        dataContainerCatalog.SystemDataContainer),
                    true);
            }
        }

        #endregion

        #region Implementation of IProductInstance

        /// <summary>
        ///     Gets the name of the full image.
        /// </summary>
        /// <value>The name of the full image.</value>
        public string FullImageName => _fullImageName;

        /// <summary>
        ///     Gets the display name, what would typically be used in the title bar of a program.
        /// </summary>
        /// <value>The display name.</value>
        public string DisplayName => _displayName;

        /// <summary>
        ///     Gets the name of the product.
        /// </summary>
        /// <value>The name of the product.</value>
        public string ProductName => _productName;

        /// <summary>
        ///     Gets an alternative canonical name, if different from <see cref="SuiteStaticProductInfo.PrimaryCanonicalName" />.
        /// </summary>
        /// <value>The alternative canonical name.</value>
        public string AlternativeCanonicalName => _alternativeCanonicalName;

        /// <summary>
        ///     Gets the primary brand.
        /// </summary>
        /// <value>The brand.</value>
        public string Brand => _brand;

        /// <summary>
        ///     Gets an alternative brand, if different from <see cref="Brand" />.
        /// </summary>
        /// <value>The alternative brand.</value>
        public string AlternativeBrand => _alternativeBrand;

        /// <summary>
        ///     Gets the version.
        /// </summary>
        /// <value>
        ///     The version.
        /// </value>
        public Version Version => _version;

        /// <summary>
        ///     Gets the release.
        /// </summary>
        public int Release => _release;

        /// <summary>
        ///     Gets the package id.
        /// </summary>
        public string PackageId => _packageId;

        /// <summary>
        ///     Gets the distribution channel.
        /// </summary>
        public IValueProvider<string> Channel => _channel;

        /// <summary>
        ///     Gets the distribution channel used for service discovery.
        /// </summary>
        public IValueProvider<string> ServiceDiscoveryChannel => _serviceDiscoveryChannel;

        /// <summary>
        ///     Gets the device hash.
        /// </summary>
        public IValueProvider<string> DeviceHash => _deviceHash;

        /// <summary>
        ///     Gets a value indicating whether this is a test build.
        /// </summary>
        public bool IsTestBuild => Version.Build == 99;

        #endregion

        #region Methods

        /// <summary>
        /// Reads the channel key from the system container with an empty default, so an unset
        /// channel yields "" rather than null.
        /// </summary>
        private static string GetChannel(IDataContainerCatalog dataContainerCatalog)
        {
            return dataContainerCatalog.SystemDataContainer.CreateValuable(PlatformSettings.ChannelKey, "")
                .Value;
        }

        #endregion
    }
}
