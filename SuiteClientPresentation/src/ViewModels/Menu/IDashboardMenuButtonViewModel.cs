namespace Suite.Client.Presentation.ViewModels.Menu
{
    /// <summary>
    /// The menu button that opens the dashboard.
    /// </summary>
    public interface IDashboardMenuButtonViewModel : IMenuButtonViewModel
    {
    }
}
