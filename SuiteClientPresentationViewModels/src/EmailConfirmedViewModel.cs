using System;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Suite.Client.Localization.Properties.Aura;
using Suite.Client.Presentation.ViewModels.Toasts;
using Suite.Client.Presentation.Workflows;

namespace Suite.Client.Presentation.ViewModels;

/// <summary>
///     A view model which manages the functionality of the email confirmed view.
/// </summary>
/// <seealso cref="Foundation.Sdk.Presentation.ViewModels.ViewModel" />
/// <seealso cref="Suite.Client.Presentation.ViewModels.IEmailConfirmedViewModel" />
internal sealed class EmailConfirmedViewModel : ViewModel, IEmailConfirmedViewModel
{
    private readonly IWorkflowDataAcceptor _workflowDataAcceptor;
    private readonly IMessageToastService _messageToastService;
    private readonly IPresentationCommand _openDashboardCommand;

    /// <summary>
    ///     Initializes a new instance of the <see cref="EmailConfirmedViewModel"/> class.
    /// </summary>
    /// <param name="workflowDataAcceptor">
    ///     The workflow data acceptor.
    /// </param>
    /// <param name="messageToastService">
    ///     The message toast service.
    /// </param>
    public EmailConfirmedViewModel(IWorkflowDataAcceptor workflowDataAcceptor,
        IMessageToastService messageToastService)
    {
        Check.NotNull(workflowDataAcceptor, nameof(workflowDataAcceptor));
        Check.NotNull(messageToastService, nameof(messageToastService));

        _workflowDataAcceptor = workflowDataAcceptor;
        _messageToastService = messageToastService;

        // The command wraps the asynchronous action, so the dashboard opens through the same
        // workflow submission whether the command or the public method is used.
        _openDashboardCommand = new AsyncCommand(OpenDashboardAction);
    }

    /// <summary>
    ///     Gets the open dashboard command.
    /// </summary>
    /// <value>
    ///     The open dashboard command.
    /// </value>
    public IPresentationCommand OpenDashboardCommand => _openDashboardCommand;

    /// <summary>
    ///     Action to be performed when the OpenDashboardCommand performed.
    /// </summary>
    public async Task OpenDashboardAction()
    {
        // ConfigureAwait(false) lets the continuation run off the UI thread; nothing follows the
        // await, so no UI state is touched afterwards.
        await _workflowDataAcceptor.SubmitAsync(WorkflowData.From(this)).ConfigureAwait(false);
    }

    /// <inheritdoc />
    protected override void OnInitialize()
    {
        // The base initialization runs first, then the notice is shown, so the confirmation toast
        // appears once each time the view model is initialized.
        base.OnInitialize();
        _messageToastService.Show(Resources.EmailConfirmed_Notification);
    }
}
