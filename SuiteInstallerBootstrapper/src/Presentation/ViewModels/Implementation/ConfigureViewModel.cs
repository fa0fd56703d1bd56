/*
 * Backs the configuration screen. At construction it asks the factory for one component view model
 * per catalog entry. Back navigates to the previous workflow step. Apply submits this view model's
 * data to the workflow. Its action is Modify when the screen was reached from the startup-present
 * view model, and Install otherwise. The action is decided when Apply runs, from the sender data
 * stored at construction.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Extensions;
using Foundation.Composition.Lifetimes;
using Foundation.Installer.Bootstrapper.Components;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Suite.Installer.Bootstrapper.Presentation.Workflows;

namespace Suite.Installer.Bootstrapper.Presentation.ViewModels.Implementation;

internal sealed class ConfigureViewModel : ViewModel, IConfigureViewModel
{
    private readonly SenderData _senderData;
    private readonly IWorkflowDataAcceptor _workflowDataAcceptor;
    private readonly IWorkflowNavigator _workflowNavigator;

    public ConfigureViewModel(
        SenderData senderData,
        IWorkflowDataAcceptor workflowDataAcceptor,
        IWorkflowNavigator workflowNavigator,
        IFactory<IInstallationComponentViewModel> componentViewModelFactory,
        ISelectableComponentsCatalog componentsCatalog)
    {
        Check.NotNull(senderData);
        Check.NotNull(workflowNavigator);
        Check.NotNull(workflowDataAcceptor);

        _senderData = senderData;
        _workflowDataAcceptor = workflowDataAcceptor;
        _workflowNavigator = workflowNavigator;

        ApplyCommand = new AsyncCommand(OnApplyExecuted);
        BackCommand = new DelegateCommand(OnBackExecuted);
        // Each catalog component is passed to the factory through ExplicitDependency.From. The
        // catalog's Count goes along with the projection into ToReadOnlyCollection.
        Components = componentsCatalog.Components.Select(component => componentViewModelFactory.Create(ExplicitDependency.From(component))).ToReadOnlyCollection(componentsCatalog.Components.Count);
    }

    public IPresentationCommand BackCommand { get; }

    public IPresentationCommand ApplyCommand { get; }

    [Child]
    public IEnumerable<IInstallationComponentViewModel> Components { get; }

    private void OnBackExecuted(object obj) => _workflowNavigator.NavigateBack();

    private async Task OnApplyExecuted()
    {
        // Only an IStartupPresentViewModel sender leads to Modify. Every other sender, including
        // an unrecognized one, leads to Install.
        var action = _senderData.Sender is IStartupPresentViewModel
            ? Workflows.WorkflowActions.Modify
            : Workflows.WorkflowActions.Install;

        // ConfigureAwait(false) lets the continuation run off the captured UI context.
        await _workflowDataAcceptor.SubmitAsync(WorkflowData.From(this) with { Action = action }).ConfigureAwait(false);
    }
}
