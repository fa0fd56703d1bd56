/*
 * Picks how the main window first appears, based on the StartMinimized general setting. When the
 * setting is on, the window is shown and then hidden straight away. When it is off, the window is
 * shown and activated.
 */
using System.Diagnostics.CodeAnalysis;
using Foundation.Annotations;
using Foundation.Sdk.Presentation.Window;
using Suite.Client.Settings;

namespace Suite.Client.Presentation.Startup
{
    [SuppressMessage("Microsoft.Usage", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "Instantiated via composition.")]
    internal sealed class MainWindowStartupStrategy :
        IMainWindowStartupStrategy
    {
        private readonly IMainWindowControls _mainWindowControls;
        private readonly IGeneralSettings _generalSettings;

        public MainWindowStartupStrategy(IMainWindowControls mainWindowControls, IGeneralSettings generalSettings)
        {
            Check.NotNull(mainWindowControls, nameof(mainWindowControls));
            Check.NotNull(generalSettings, nameof(generalSettings));

            _mainWindowControls = mainWindowControls;
            _generalSettings = generalSettings;
        }

        public void Execute()
        {
            // The setting is read each time Execute runs, so a change made before startup takes
            // effect on the next launch.
            if (_generalSettings.StartMinimized)
            {
                // The window goes through Show before Hide, so it ends up hidden after having been
                // shown once, not left unshown.
                _mainWindowControls.Show();
                _mainWindowControls.Hide();
            }
            else
            {
                _mainWindowControls.ShowAndActivate();
            }
        }
    }
}
