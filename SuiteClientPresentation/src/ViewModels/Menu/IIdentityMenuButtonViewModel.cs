namespace Suite.Client.Presentation.ViewModels.Menu
{
    /// <summary>
    /// The menu button that opens the identity page.
    /// </summary>
    public interface IIdentityMenuButtonViewModel : IMenuButtonViewModel
    {
    }
}
