namespace Suite.Client.Presentation.ViewModels
{
    /// <summary>
    /// The tray button that brings the main window to the front.
    /// </summary>
    public interface IOpenTrayButtonViewModel : ITrayButtonViewModel
    {
    }
}
