/*
 * Reports the machine name from the environment info provider as the device name for platform
 * events.
 */
using Suite.Common.EnvironmentInfo;
using Foundation.Tracking.AuraPlatform.Abstraction;
using Foundation.Annotations;

namespace Suite.Common.AuraPlatform.Events
{
    internal class PlatformEventDeviceNameProvider : IPlatformEventDeviceNameProvider
    {
        private readonly IEnvironmentInfoProvider _environmentInfoProvider;

        public PlatformEventDeviceNameProvider(IEnvironmentInfoProvider environmentInfoProvider)
        {
            Check.NotNull(environmentInfoProvider, nameof(environmentInfoProvider));

            _environmentInfoProvider = environmentInfoProvider;
        }

        /// <summary>
        /// Read through on every access with no caching, so it always matches what the provider
        /// returns at that moment.
        /// </summary>
        public string DeviceName => _environmentInfoProvider.MachineName;
    }
}
