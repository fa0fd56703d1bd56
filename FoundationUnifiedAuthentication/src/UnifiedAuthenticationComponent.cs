using Foundation.Annotations;
using Foundation.Composition;
using Foundation.UnifiedAuthentication.Settings;
using Foundation.UnifiedAuthentication.Tracking;
using Foundation.UnifiedAuthentication.Vpn;

namespace Foundation.UnifiedAuthentication
{
    /// <summary>
    /// Registers unified authentication: the partner sign-in, its tracking, and the checks a VPN
    /// attempt makes before it uses the partner backend.
    /// </summary>
    public sealed class UnifiedAuthenticationComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            registrar.RegisterSingleton<IUnifiedAuthenticationService, UnifiedAuthenticationService>();
            registrar.RegisterSingleton<IUnifiedAuthenticationTrackingService, UnifiedAuthenticationTrackingService>();
            registrar.RegisterSingleton<IUnifiedConnectionAttemptPrerequisitesService, UnifiedConnectionAttemptPrerequisitesService>();
            registrar.RegisterSingleton<IVpnConnectionErrorReportingService, VpnConnectionErrorReportingService>();
            registrar.RegisterSingleton<IUnifiedAuthenticationSettingsProvider, UnifiedAuthenticationSettingsProvider>();
        }
    }
}
