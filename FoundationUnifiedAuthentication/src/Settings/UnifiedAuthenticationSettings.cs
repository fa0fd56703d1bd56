using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Sdk.Features;

namespace Foundation.UnifiedAuthentication.Settings
{
    /// <summary>
    /// Which parts of unified authentication are on.
    /// </summary>
    public interface IUnifiedAuthenticationSettings
    {
        bool UnifiedAuthEnabled { get; }

        bool PartnerProvideRequestEnabled { get; }

        bool UnifiedRoutesEnabled { get; }

        bool RoutesReportingEnabled { get; }
    }

    /// <summary>
    /// Asynchronous in shape, though the shown provider always returns a completed task.
    /// </summary>
    public interface IUnifiedAuthenticationSettingsProvider
    {
        Task<IUnifiedAuthenticationSettings> GetSettings();
    }

    /// <summary>
    /// Reads the settings from the feature switches each time they are asked for.
    /// </summary>
    internal sealed class UnifiedAuthenticationSettingsProvider : IUnifiedAuthenticationSettingsProvider
    {
        /// <summary>
        /// These strings select the feature switches. Changing one reads a different switch.
        /// </summary>
        public static readonly FeatureKey UnifiedAuth = "UnifiedAuthentication";
        public static readonly FeatureKey PartnerProvideRequest = "UnifiedAuthentication.PartnerProvideRequest";
        public static readonly FeatureKey UnifiedRoutes = "UnifiedAuthentication.UnifiedRoutes";
        public static readonly FeatureKey RoutesReporting = "UnifiedAuthentication.RoutesReporting";

        private readonly IFeatureManager featureManager;

        public UnifiedAuthenticationSettingsProvider([NotNull] IFeatureManager featureManager)
        {
            this.featureManager = Check.NotNull(featureManager, nameof(featureManager));
        }

        /// <summary>
        /// All four switches are read on every call and returned as a snapshot. Later switch
        /// changes need a new call.
        /// </summary>
        public Task<IUnifiedAuthenticationSettings> GetSettings()
        {
            IUnifiedAuthenticationSettings settings = new Settings(
                featureManager.IsFeatureEnabled(UnifiedAuth),
                featureManager.IsFeatureEnabled(PartnerProvideRequest),
                featureManager.IsFeatureEnabled(UnifiedRoutes),
                featureManager.IsFeatureEnabled(RoutesReporting));

            return Task.FromResult(settings);
        }

        /// <summary>
        /// A record, so two snapshots with the same flags compare equal.
        /// </summary>
        private sealed record Settings(bool UnifiedAuthEnabled, bool PartnerProvideRequestEnabled, bool UnifiedRoutesEnabled, bool RoutesReportingEnabled) : IUnifiedAuthenticationSettings;
    }
}
