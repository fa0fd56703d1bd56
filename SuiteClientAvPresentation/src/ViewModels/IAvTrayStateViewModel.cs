using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Av.Presentation.ViewModels
{
    /// <summary>
    /// The antivirus contribution to the tray icon's state.
    /// </summary>
    public interface IAvTrayStateViewModel : ITrayStateViewModel
    {
    }
}
