using Suite.Client.Presentation.ViewModels.Menu;

namespace Suite.Client.Av.Presentation.ViewModels
{
    /// <summary>
    /// The menu button that opens the performance screen.
    /// </summary>
    public interface IPerformanceMenuButtonViewModel : IMenuButtonViewModel
    {
    }
}
