using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Av.Presentation.ViewModels
{
    /// <summary>
    /// The tray button that resumes a paused scan.
    /// </summary>
    public interface IAvResumeTrayButtonViewModel : ITrayButtonViewModel
    {
    }
}
