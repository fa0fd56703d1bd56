using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Av.Presentation.ViewModels
{
    /// <summary>
    /// The tray button that turns real-time protection back on.
    /// </summary>
    public interface IAvEnableProtectionTrayButtonViewModel : ITrayButtonViewModel
    {
    }
}
