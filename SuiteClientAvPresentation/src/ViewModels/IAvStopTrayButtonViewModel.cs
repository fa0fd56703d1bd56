using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Av.Presentation.ViewModels
{
    /// <summary>
    /// The tray button that stops the running scan.
    /// </summary>
    public interface IAvStopTrayButtonViewModel : ITrayButtonViewModel
    {
    }
}
