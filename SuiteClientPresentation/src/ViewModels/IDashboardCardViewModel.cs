/*
 * A dashboard card with an integer Order and a command that opens its details; IDashboardViewModel
 * holds these cards.
 */
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;

namespace Suite.Client.Presentation.ViewModels
{
    public interface IDashboardCardViewModel : IViewModel
    {
        int Order { get; }

        IPresentationCommand OpenDetailsCommand { get; }
    }
}
