using Foundation.Sdk.Presentation.ViewModels;
using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Av.Presentation.ViewModels
{
    /// <summary>
    ///  View in which the antivirus settings are made available to the end user.
    /// </summary>
    public class AvSettingsViewModel
        : ViewModel,
            IAvSettingsViewModel
    {
        /// <summary>
        /// No state or commands yet; the settings page shows no content of its own.
        /// </summary>
        public AvSettingsViewModel()
        {
        }
    }
}
