using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Av.Presentation.ViewModels
{
    /// <summary>
    /// The tray separator above the scan buttons.
    /// </summary>
    public interface IAvScanActionsTraySeparatorViewModel : ITrayButtonViewModel
    {
    }
}
