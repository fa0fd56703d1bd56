namespace Suite.Client.Presentation.ViewModels.Menu
{
    /// <summary>
    /// The menu button that opens the profile page.
    /// </summary>
    public interface IProfileMenuButtonViewModel : IMenuButtonViewModel
    {
    }
}
