/*
 * Drives the welcome screen shown when nothing is installed. Install and Configure each submit
 * this view model's workflow data with their own action. The footer formats the disclaimer with
 * the terms-of-service and privacy-policy links. Construction also reads a per-user registry value
 * and, when it holds a non-zero number, submits the install action at once without waiting for the
 * user.
 */
using System;
using System.Globalization;
using JetBrains.Annotations;
using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Suite.Installer.Bootstrapper.Presentation.Workflows;
using Suite.Installer.Bootstrapper.Services;
using Foundation.Installer.Common;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using UsedImplicitlyAttribute = JetBrains.Annotations.UsedImplicitlyAttribute;

namespace Suite.Installer.Bootstrapper.Presentation.ViewModels.Implementation;

/// <summary>
/// Represents the view model leveraged by a view that will handle startup of the application
/// when nothing is installed.
/// </summary>
[UsedImplicitly]
internal sealed class StartupNotPresentViewModel : ViewModel, IStartupNotPresentViewModel
{
    
    /// <summary>
    /// Name of the value read from the per-user product key. This class only looks it up and never
    /// writes it.
    /// </summary>
    private const string _valueName = "tornetor_migration";

    private readonly IExternalUrlsSource _externalUrlsSource;

    private readonly IRegistryKeyCatalog _registryKeyCatalog;

    public StartupNotPresentViewModel(
        IWorkflowDataAcceptor workflowDataAcceptor,
        IExternalUrlsSource externalUrlsSource,
        [NotNull] IRegistryKeyCatalog registryKeyCatalog,
        Enablements enablements)
    {
        _externalUrlsSource = externalUrlsSource;
        _registryKeyCatalog = Check.NotNull(registryKeyCatalog, nameof(registryKeyCatalog));
        InstallCommand = new AsyncCommand(() => workflowDataAcceptor.SubmitAsync(
            WorkflowData.From(this) with { Action = WorkflowActions.Install }));

        // Configure receives enablements.CanSelectFeatures as a second argument besides its
        // action. Install has no such argument.
        ConfigureCommand = new AsyncCommand(
            () => workflowDataAcceptor.SubmitAsync(
                WorkflowData.From(this) with { Action = WorkflowActions.Configure}),
            enablements.CanSelectFeatures);
        // Called last, after both commands exist, so an automatic install submits from a fully
        // built view model.
        CheckContinueInstallation(workflowDataAcceptor);
    }

    public IPresentationCommand InstallCommand { get; }

    public IPresentationCommand ConfigureCommand { get; }

    public string FooterText
    {
        get
        {
            // The footer is rebuilt on every read from the current URLs and culture. The resource
            // text takes the terms URL as {0} and the privacy URL as {1}.
            Uri termsOfServiceUrl = _externalUrlsSource.GetTermsOfServiceUrl();

            Uri privacyPolicyUrl = _externalUrlsSource.GetPrivacyPolicyUrl();

            return string.Format(CultureInfo.CurrentCulture, Properties.Aura.Resources.WelcomePage_DisclaimerText, termsOfServiceUrl, privacyPolicyUrl);
        }
    }

    private void CheckContinueInstallation(IWorkflowDataAcceptor workflowDataAcceptor)
    {
        bool migrationMode = false;
        using (var key = _registryKeyCatalog.OpenUserSoftwareProductKey())
        {
            if (key is not null)
            {
                // A missing key or a missing value leaves migrationMode false, and nothing is
                // submitted.
                object keyValue = key.GetValue(_valueName);
                if (keyValue is not null)
                {
                    // Any convertible value counts: 1 or "1" gives true, 0 or "0" gives false. A
                    // string that Convert.ToInt32 cannot parse throws out of the constructor.
                    migrationMode = Convert.ToInt32(keyValue, CultureInfo.InvariantCulture) != 0;
                }
            }

            if (migrationMode)
            {
                workflowDataAcceptor.SubmitAsync(WorkflowData.From(this) with {Action = WorkflowActions.Install});
            }
        }
    }

}
