using Foundation.Sdk.Presentation.ViewModels;

namespace Suite.Client.Av.Presentation.ViewModels
{
    /// <summary>
    /// The antivirus settings screen.
    /// </summary>
    public interface IAvSettingsViewModel : IViewModel
    {
    }
}
