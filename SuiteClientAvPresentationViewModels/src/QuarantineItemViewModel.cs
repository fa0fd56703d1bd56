/*
 * Presents one quarantined item as a row with its original location, its first recorded threat, a
 * severity flag, and commands to delete, ignore or show details. Threat, severity and name are
 * fixed at construction. The commands act through the shared quarantine, dialog and toast
 * services. Ignoring submits this view model to the workflow acceptor once the quarantine holds no
 * items.
 */
using System.Linq;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation;
using Foundation.Sdk.Presentation.Composition;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Dialogs;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Foundation.Sdk.Presentation.ViewModels.Tracking;
using Suite.Client.Av.Helpers;
using Suite.Client.Av.Presentation.ViewModels.Dialogs;
using Suite.Client.Presentation.ViewModels.Toasts;
using Suite.Client.Presentation.Workflows;
using Suite.Common.Av.Communication;

namespace Suite.Client.Av.Presentation.ViewModels;

/// <summary>
/// Marked NonComposable. Instances are built with new by QuarantineItemViewModelFactory, which
/// supplies the quarantined entry and the workflow acceptor.
/// </summary>
[NonComposable]
internal sealed class QuarantineItemViewModel : ViewModel, IQuarantineItemViewModel
{
    private readonly IQuarantinedItem _quarantinedItem;
    private readonly IQuarantine _quarantine;
    private readonly IFactory<IIgnoreThreatConfirmationDialogViewModel> _ignoreThreatConfirmationDialogViewModelFactory;
    private readonly IDialogService _dialogService;
    private readonly IMessageToastService _messageToastService;
    private readonly ICustomThreatDetailsDialogPresenter _customThreatDetailsDialogPresenter;
    private readonly IWorkflowDataAcceptor _workflowDataAcceptor;
    private readonly ThreatInfo _threat;
    private readonly bool _isSevere;
    private readonly string _name;
    private readonly IPresentationCommand _deleteCommand;
    private readonly IPresentationCommand _ignoreCommand;
    private readonly IPresentationCommand _detailsCommand;

    public QuarantineItemViewModel(
        IQuarantinedItem quarantinedItem,
        IQuarantine quarantine,
        IFactory<IIgnoreThreatConfirmationDialogViewModel> ignoreThreatConfirmationDialogViewModelFactory,
        IDialogService dialogService,
        IMessageToastService messageToastService,
        ICustomThreatDetailsDialogPresenter customThreatDetailsDialogPresenter,
        IWorkflowDataAcceptor workflowDataAcceptor)
    {
        Check.NotNull(quarantine, nameof(quarantine));
        Check.NotNull(ignoreThreatConfirmationDialogViewModelFactory, nameof(ignoreThreatConfirmationDialogViewModelFactory));
        Check.NotNull(dialogService, nameof(dialogService));
        Check.NotNull(quarantinedItem, nameof(quarantinedItem));
        Check.NotNull(messageToastService, nameof(messageToastService));
        Check.NotNull(customThreatDetailsDialogPresenter, nameof(customThreatDetailsDialogPresenter));
        Check.NotNull(workflowDataAcceptor, nameof(workflowDataAcceptor));

        _quarantine = quarantine;
        _ignoreThreatConfirmationDialogViewModelFactory = ignoreThreatConfirmationDialogViewModelFactory;
        _dialogService = dialogService;
        _quarantinedItem = quarantinedItem;
        _messageToastService = messageToastService;
        _customThreatDetailsDialogPresenter = customThreatDetailsDialogPresenter;
        _workflowDataAcceptor = workflowDataAcceptor;
        _name = quarantinedItem.OriginalLocation;

        // Only the first threat is shown. An item with an empty threat list gets a placeholder, so
        // Threat is not null.
        _threat = quarantinedItem.Threats.FirstOrDefault() ?? new ThreatInfo("Unknown Threat", "Unknown", "Unknown", null);

        // Severity is computed once, from the threat chosen above.
        _isSevere = ThreatTypeHelper.IsSevere(Threat.Type);
        // Delete and ignore await quarantine or workflow calls, so they use AsyncCommand. Details
        // only opens a dialog and runs synchronously.
        _deleteCommand = new AsyncCommand(DeleteAsync);
        _ignoreCommand = new AsyncCommand(IgnoreAsync);
        _detailsCommand = new DelegateCommand(Details);
    }

    public ThreatInfo Threat => _threat;

    public bool IsSevere => _isSevere;

    public string Name => _name;

    public IPresentationCommand DeleteCommand => _deleteCommand;

    public IPresentationCommand IgnoreCommand => _ignoreCommand;

    public IPresentationCommand DetailsCommand => _detailsCommand;

    private async Task DeleteAsync()
    {
        // The success toast appears only when RemoveAsync returns true. A false result shows
        // nothing.
        if (await _quarantine.RemoveAsync(_quarantinedItem).ConfigureAwait(false))
        {
            _messageToastService.ShowSuccess(TelemetryKeys.Threat_Quarantine_Item_Deleted,
                (TrackingKey)"QuarantineItemDeleted");
        }
    }

    private async Task IgnoreAsync()
    {
        // The dialog view model receives this quarantined item as an explicit dependency, so each
        // ignore creates a fresh dialog for this entry.
        var dialogViewModel = _ignoreThreatConfirmationDialogViewModelFactory.Create(
            ExplicitDependency.From(_quarantinedItem));

        // When ShowDialog returns false, no toast or workflow submission follows.
        if (_dialogService.ShowDialog(dialogViewModel))
        {
            // The toast text depends on whether ReportFalsePositive was set in the dialog.
            var message = dialogViewModel.ReportFalsePositive
                ? TelemetryKeys.Threat_Quarantine_Item_Ignored_With_False_Positive_Reporting
                : TelemetryKeys.Threat_Quarantine_Item_Ignored_Without_False_Positive_Reporting;

            _messageToastService.ShowSuccess(message, (TrackingKey)"QuarantineItemIgnored");

            // The count is read after the ignore is confirmed. When it is 0, this view model is
            // submitted as workflow data. For example, ignoring the only item submits, while
            // ignoring one of three does not.
            if (_quarantine.Items.Count == 0)
            {
                await _workflowDataAcceptor.SubmitAsync(WorkflowData.From(this)).ConfigureAwait(false);
            }
        }
    }

    private void Details()
    {
        // Passes the name, type and message of the shown threat, which may be the placeholder,
        // along with the item's original location.
        _customThreatDetailsDialogPresenter.ShowDialog(
            CustomThreatDetailsDialogParameters.Create(Threat.Name, Threat.Type, Threat.Message,
                _quarantinedItem.OriginalLocation));
    }
}
