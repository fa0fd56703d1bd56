using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Av.Presentation.ViewModels
{
    /// <summary>
    /// The tray button that shows the running scan's progress.
    /// </summary>
    public interface IAvScanProgressTrayButtonViewModel : ITrayButtonViewModel
    {
    }
}
