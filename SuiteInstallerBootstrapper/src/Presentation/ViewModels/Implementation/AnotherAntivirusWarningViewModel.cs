/*
 * Builds the warning shown when other antivirus products are found. The product names are put into
 * a localized message, and each of the two commands submits workflow data back through the
 * acceptor.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Suite.Installer.Bootstrapper.Properties.Aura;
using Suite.Installer.Bootstrapper.Presentation.Workflows;

namespace Suite.Installer.Bootstrapper.Presentation.ViewModels.Implementation;

internal sealed class AnotherAntivirusWarningViewModel : ViewModel, IAnotherAntivirusWarningViewModel
{
    public AnotherAntivirusWarningViewModel(IWorkflowDataAcceptor workflowDataAcceptor, WorkflowData originData, Parameter<IReadOnlyCollection<string>> antivirusProductNames)
    {
        // Names are joined with comma and space, so ["A", "B"] gives "A, B". An empty collection
        // gives an empty string.
        var antivirusProductNamesStr = string.Join(", ", antivirusProductNames.Payload);
        Message = string.Format(CultureInfo.CurrentCulture, Resources.AnotherAntivirusInstalled_Message, antivirusProductNamesStr);
        // Skip submits this view model's own data, but keeps the Action taken from originData.
        SkipCommand = new AsyncCommand(() => workflowDataAcceptor.SubmitAsync(WorkflowData.From(this) with { Action = originData.Action }));
        // Retry submits originData unchanged.
        RetryCommand = new AsyncCommand(() => workflowDataAcceptor.SubmitAsync(originData));
    }

    public string Message { get; }

    public IPresentationCommand SkipCommand { get; }

    public IPresentationCommand RetryCommand { get; }
}
