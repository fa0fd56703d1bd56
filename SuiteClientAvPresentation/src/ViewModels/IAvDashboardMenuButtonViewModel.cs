using Suite.Client.Presentation.ViewModels.Menu;

namespace Suite.Client.Av.Presentation.ViewModels
{
    /// <summary>
    /// The menu button that opens the antivirus dashboard.
    /// </summary>
    public interface IAvDashboardMenuButtonViewModel : IMenuButtonViewModel
    {
    }
}
