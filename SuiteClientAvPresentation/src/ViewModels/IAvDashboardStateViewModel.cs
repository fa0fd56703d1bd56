using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Av.Presentation.ViewModels
{
    /// <summary>
    /// The antivirus contribution to the dashboard's protection state.
    /// </summary>
    public interface IAvDashboardStateViewModel : IDashboardStateViewModel
    {
    }
}
