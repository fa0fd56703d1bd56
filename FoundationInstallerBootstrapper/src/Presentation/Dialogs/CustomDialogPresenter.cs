/*
 * Shows a custom dialog by building a dialog view model from the given parameters and handing it
 * to the dialog service, then returns that service's bool result.
 */
using System.Threading;
using Foundation.Annotations;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels.Dialogs;

namespace Foundation.Installer.Bootstrapper.Presentation.Dialogs
{
    internal sealed class CustomDialogPresenter : ICustomDialogPresenter
    {
        private readonly IDialogService _dialogService;
        private readonly IFactory<ICustomDialogViewModel> _customDialogFactory;

        public CustomDialogPresenter(IDialogService dialogService, IFactory<ICustomDialogViewModel> customDialogFactory)
        {
            Check.NotNull(dialogService, nameof(dialogService));
            Check.NotNull(customDialogFactory, nameof(customDialogFactory));

            _dialogService = dialogService;
            _customDialogFactory = customDialogFactory;
        }

        public bool ShowDialog(CustomDialogParameters parameters, CancellationToken cancellationToken = default)
        {
            // The parameters go in as an explicit dependency, so the factory supplies them to the
            // view model's constructor alongside whatever it resolves itself; the factory is asked
            // for a view model on every call.
            var customDialog = _customDialogFactory.Create(ExplicitDependency.From(parameters));
            return _dialogService.ShowDialog(customDialog, cancellationToken);
        }
    }
}
