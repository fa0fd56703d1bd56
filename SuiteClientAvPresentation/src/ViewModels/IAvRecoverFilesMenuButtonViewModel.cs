using Suite.Client.Presentation.ViewModels.Menu;

namespace Suite.Client.Av.Presentation.ViewModels
{
    /// <summary>
    /// The menu button that opens file recovery (quarantine).
    /// </summary>
    public interface IAvRecoverFilesMenuButtonViewModel : IMenuButtonViewModel
    {
    }
}
