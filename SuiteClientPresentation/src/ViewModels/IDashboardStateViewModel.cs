/*
 * A dashboard state with error and active flags, an error message and an integer Priority.
 */
using Foundation.Sdk.Presentation.ViewModels;

namespace Suite.Client.Presentation.ViewModels
{
    public interface IDashboardStateViewModel : IViewModel
    {
        bool IsError { get; }

        bool IsActive { get; }

        string ErrorMessage { get; }

        int Priority { get; }
    }
}
