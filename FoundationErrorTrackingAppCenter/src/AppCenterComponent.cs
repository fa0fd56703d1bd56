using Foundation.Annotations;
using Foundation.Composition;

namespace Foundation.ErrorTracking.AppCenter
{
    /// <summary>
    /// Registers the App Center tracker as one of the <see cref="IErrorTracker"/> singletons. The
    /// host registers <see cref="IAppCenterSecret"/>, <see cref="IInstallIdProvider"/> and
    /// <see cref="IAppCenterUserInfoProvider"/>.
    /// </summary>
    public sealed class AppCenterComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            registrar.RegisterSingleton<IAppCenterHttpChannel, AppCenterHttpChannel>();
            registrar.RegisterSingleton<IDeviceInfoProvider, DeviceInfoProvider>();
            registrar.RegisterSingleton<IDeviceHashProvider, DeviceHashProvider>();
            registrar.RegisterSingleton<IPropertiesProvider, PropertiesProvider>();
            registrar.AppendToSingletonCollection<IErrorTracker, AppCenterTracker>();
        }
    }
}
