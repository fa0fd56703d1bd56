/*
 * Creates quarantine item view models. It holds the services every item shares and combines them
 * with the quarantined entry and workflow acceptor passed to Create. The services are checked and
 * stored once. Each Create call builds a new QuarantineItemViewModel with new and passes these
 * shared services on unchanged.
 */
using Foundation.Annotations;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.Composition;
using Foundation.Sdk.Presentation.ViewModels.Dialogs;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Suite.Client.Av.Presentation.ViewModels.Dialogs;
using Suite.Client.Presentation.ViewModels.Toasts;
using Suite.Common.Av.Communication;

namespace Suite.Client.Av.Presentation.ViewModels;

internal sealed class QuarantineItemViewModelFactory : IQuarantineItemViewModelFactory
{
    /// <summary>
    /// These five dependencies are shared by every view model this factory creates.
    /// </summary>
    private readonly IQuarantine _quarantine;
    private readonly IFactory<IIgnoreThreatConfirmationDialogViewModel> _ignoreThreatConfirmationDialogViewModelFactory;
    private readonly IDialogService _dialogService;
    private readonly IMessageToastService _messageToastService;
    private readonly ICustomThreatDetailsDialogPresenter _customThreatDetailsDialogPresenter;

    public QuarantineItemViewModelFactory(
        IQuarantine quarantine,
        IFactory<IIgnoreThreatConfirmationDialogViewModel> ignoreThreatConfirmationDialogViewModelFactory,
        IDialogService dialogService,
        IMessageToastService messageToastService,
        ICustomThreatDetailsDialogPresenter customThreatDetailsDialogPresenter)
    {
        // Null services fail here, when the factory is constructed, rather than when the first
        // item is created.
        Check.NotNull(quarantine, nameof(quarantine));
        Check.NotNull(ignoreThreatConfirmationDialogViewModelFactory, nameof(ignoreThreatConfirmationDialogViewModelFactory));
        Check.NotNull(dialogService, nameof(dialogService));
        Check.NotNull(messageToastService, nameof(messageToastService));
        Check.NotNull(customThreatDetailsDialogPresenter, nameof(customThreatDetailsDialogPresenter));

        _quarantine = quarantine;
        _ignoreThreatConfirmationDialogViewModelFactory = ignoreThreatConfirmationDialogViewModelFactory;
        _dialogService = dialogService;
        _messageToastService = messageToastService;
        _customThreatDetailsDialogPresenter = customThreatDetailsDialogPresenter;
    }

    /// <summary>
    /// The acceptor is passed per call, so items made by one factory can submit to different
    /// workflows. This method does not check quarantinedItem or workflowDataAcceptor itself, but
    /// the QuarantineItemViewModel constructor rejects null for both.
    /// </summary>
    public IQuarantineItemViewModel Create(IQuarantinedItem quarantinedItem,
        IWorkflowDataAcceptor workflowDataAcceptor)
    {
        return new QuarantineItemViewModel(quarantinedItem,
            _quarantine,
            _ignoreThreatConfirmationDialogViewModelFactory,
            _dialogService,
            _messageToastService,
            _customThreatDetailsDialogPresenter,
            workflowDataAcceptor);
    }
}
