/*
 * Supplies device details to the Sentry error tracker. Each property reads the injected
 * computer-system service or product instance on every access, and nothing is cached.
 * SuiteSentryComponent registers it as a singleton, so one instance serves all reads.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Foundation.Annotations;
using Foundation.Common.Diagnostics;
using Foundation.ErrorTracking.Sentry;
using Foundation.Sdk;

namespace Suite.Diagnostics.Sentry
{
    [SuppressMessage(RuleCategories.AsynchronousUsageRules, "VSTHRD200:Async method name must end with 'Async'", Justification = "Required interface implementation")]
    [Export(typeof(ISentryDevice))]
    internal class SentryDevice : ISentryDevice
    {
        private readonly IComputerSystem _computerSystem;
        private readonly IProductInstance _productInstance;

        [ImportingConstructor]
        public SentryDevice(IComputerSystem computerSystem, IProductInstance productInstance)
        {
            Check.NotNull(computerSystem, nameof(computerSystem));
            Check.NotNull(productInstance, nameof(productInstance));

            _computerSystem = computerSystem;
            _productInstance = productInstance;
        }

        /// <summary>
        /// The wrapped value is unwrapped on each read, so the hash returned is whatever the
        /// product instance holds at that moment.
        /// </summary>
        public string DeviceHash => _productInstance.DeviceHash.Value;

        /// <summary>
        /// Name comes from the local machine name, not from the injected services.
        /// </summary>
        public string Name => System.Environment.MachineName;

        public string Model => _computerSystem.Model;

        public string Manufacturer => _computerSystem.Manufacturer;

        public string ScreenResolution => _computerSystem.ScreenSize;
    }
}
