using System;
using Foundation.Common.Data;
using Foundation.Sdk;
using Suite.Common;

namespace Program.Tests
{
    /// <summary>
    /// The product as the tests' client and server compositions give it: the suite's names, and
    /// the version it is made with.
    /// </summary>
    internal sealed class TestProduct : SuiteStaticProductInfo, IProductInstance
    {
        public TestProduct(Version version)
        {
            Version = version;
        }

        public string FullImageName => string.Empty;
        public string DisplayName => string.Empty;
        public string ProductName => string.Empty;
        public string AlternativeCanonicalName => string.Empty;
        public string Brand => string.Empty;
        public string AlternativeBrand => string.Empty;
        public Version Version { get; }
        public int Release => 0;
        public string PackageId => string.Empty;
        public IValueProvider<string> Channel => ValueProvider.Create(string.Empty);
        public IValueProvider<string> ServiceDiscoveryChannel => ValueProvider.Create(string.Empty);
        public IValueProvider<string> DeviceHash => ValueProvider.Create(string.Empty);
        public bool IsTestBuild => true;
    }
}
