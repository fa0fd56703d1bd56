using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Av.Presentation.ViewModels
{
    /// <summary>
    /// The tray button that pauses the running scan.
    /// </summary>
    public interface IAvPauseTrayButtonViewModel : ITrayButtonViewModel
    {
    }
}
