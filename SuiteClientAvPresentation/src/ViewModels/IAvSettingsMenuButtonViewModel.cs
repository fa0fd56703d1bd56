using Suite.Client.Presentation.ViewModels.Menu;

namespace Suite.Client.Av.Presentation.ViewModels
{
    /// <summary>
    /// The menu button that opens the antivirus settings.
    /// </summary>
    public interface IAvSettingsMenuButtonViewModel : IMenuButtonViewModel
    {
    }
}
