/*
 * Shows the threat details dialog for the given custom threat parameters. The factory builds a
 * dialog view model with the parameters supplied as an explicit dependency, and the dialog service
 * then displays it and reports a boolean result.
 */
using Foundation.Annotations;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels.Dialogs;
using System.Threading;

namespace Suite.Client.Av.Presentation.ViewModels.Dialogs
{
    internal sealed class CustomThreatDetailsDialogPresenter : ICustomThreatDetailsDialogPresenter
    {
        private readonly IDialogService dialogService;
        private readonly IFactory<IThreatDetailsDialogViewModel> threatDetailsDialogFactory;

        public CustomThreatDetailsDialogPresenter(
            IDialogService dialogService,
            IFactory<IThreatDetailsDialogViewModel> threatDetailsDialogFactory)
        {
            Check.NotNull(dialogService);
            Check.NotNull(threatDetailsDialogFactory);

            this.dialogService = dialogService;
            this.threatDetailsDialogFactory = threatDetailsDialogFactory;
        }

        public bool ShowDialog(CustomThreatDetailsDialogParameters parameters)
        {
            var threatDetailsDialog = threatDetailsDialogFactory.Create(
                ExplicitDependency.From(parameters));
            
            // No cancellation token is passed, so the dialog cannot be cancelled from here; the
            // service's result is returned unchanged.
            var result = dialogService.ShowDialog(threatDetailsDialog, CancellationToken.None);
            return result;
        }
    }
}
