using Suite.Client.Presentation.ViewModels.Menu;

namespace Suite.Client.Av.Presentation.ViewModels
{
    /// <summary>
    /// The menu button that opens the USB manager.
    /// </summary>
    public interface IUsbManagerMenuButtonViewModel : IMenuButtonViewModel
    {
    }
}
