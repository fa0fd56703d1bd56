/*
 * Allows automatic updates according to the application update setting alone, whatever update is
 * offered.
 */
using Foundation.Annotations;
using Foundation.Update;
using Suite.Service.Settings;

namespace Suite.Service.Updates
{
    class ApplicationAutoUpdateSettingGuard : IAutoUpdateGuard
    {
        public ApplicationAutoUpdateSettingGuard([NotNull] IApplicationUpdateSettings settings)
        {
            Check.NotNull(settings, nameof(settings));
            _settings = settings;
        }

        /// <summary>
        /// The update info is ignored, and the setting is read on each call, so a changed setting
        /// applies to the next check.
        /// </summary>
        public bool GetAutoUpdateAllowed([NotNull] IUpdateInfo updateInfo) => _settings.AutoUpdateEnabled;

        private readonly IApplicationUpdateSettings _settings;
    }
}
