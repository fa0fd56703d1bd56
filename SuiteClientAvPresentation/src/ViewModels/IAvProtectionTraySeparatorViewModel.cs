using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Av.Presentation.ViewModels
{
    /// <summary>
    /// The tray separator above the protection button.
    /// </summary>
    public interface IAvProtectionTraySeparatorViewModel : ITrayButtonViewModel
    {
    }
}
