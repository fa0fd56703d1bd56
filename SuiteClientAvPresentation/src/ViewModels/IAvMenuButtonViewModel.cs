using Suite.Client.Presentation.ViewModels.Menu;

namespace Suite.Client.Av.Presentation.ViewModels
{
    /// <summary>
    /// The main menu button that opens the antivirus screens.
    /// </summary>
    public interface IAvMenuButtonViewModel : IMenuButtonViewModel
    {
    }
}
