namespace Suite.Client.Presentation.ViewModels
{
    /// <summary>
    /// The tray button that quits the application.
    /// </summary>
    public interface IQuitTrayButtonViewModel : ITrayButtonViewModel
    {
    }
}
