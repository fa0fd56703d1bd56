namespace Suite.Client.Presentation.ViewModels.Menu
{
    /// <summary>
    /// The menu button that opens the settings page.
    /// </summary>
    public interface ISettingsMenuButtonViewModel : IMenuButtonViewModel
    {
    }
}
