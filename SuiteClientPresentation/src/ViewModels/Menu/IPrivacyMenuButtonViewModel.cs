namespace Suite.Client.Presentation.ViewModels.Menu
{
    /// <summary>
    /// The menu button that opens the privacy page.
    /// </summary>
    public interface IPrivacyMenuButtonViewModel : IMenuButtonViewModel
    {
    }
}
