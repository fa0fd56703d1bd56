/*
 * Shows a warning that lists installed software conflicting with the products, with one child view
 * model per entry. The warning view model copies the supplied SoftwareInfo payload into an
 * observable list. It exposes a projection of that list in which the injected factory creates an
 * ISoftwareInfoViewModel child for each entry. Each child's command does not uninstall anything
 * itself: it opens the operating system's page of installed programs and leaves the choice to the
 * user.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using JetBrains.Annotations;
using Foundation.Annotations;
using Foundation.Common.Collections;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Suite.Installer.Bootstrapper.Presentation.Workflows;
using Suite.Installer.Bootstrapper.Services.IncompatibleSoftware;
using Aura = Suite.Installer.Bootstrapper.Properties.Aura;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using UsedImplicitlyAttribute = JetBrains.Annotations.UsedImplicitlyAttribute;

namespace Suite.Installer.Bootstrapper.Presentation.ViewModels.Implementation;

/// <summary>
/// Represents the view model leveraged by a view that will render warning about software that could break
/// the continued operation of products.
/// </summary>
[UsedImplicitly]
internal class IncompatibleSoftwareWarningViewModel : ViewModel, IIncompatibleSoftwareWarningViewModel
{
    private readonly IWorkflowDataAcceptor _workflowDataAcceptor;

    private readonly WorkflowData _originalData;

    private readonly IFactory<ISoftwareInfoViewModel> _softwareViewModelFactory;

    private readonly ObservableList<SoftwareInfo> _softwareInfos = [];

    public IncompatibleSoftwareWarningViewModel(
        IWorkflowDataAcceptor workflowDataAcceptor,
        WorkflowData originData,
        Parameter<IEnumerable<SoftwareInfo>> incompatibleProducts,
        IFactory<ISoftwareInfoViewModel> softwareViewModelFactory)
    {
        // All four dependencies are checked before any field is set, so a null argument fails
        // construction outright.
        Check.NotNull(workflowDataAcceptor, nameof(workflowDataAcceptor));

        Check.NotNull(originData, nameof(originData));

        Check.NotNull(incompatibleProducts, nameof(incompatibleProducts));

        Check.NotNull(softwareViewModelFactory, nameof(softwareViewModelFactory));

        _workflowDataAcceptor = workflowDataAcceptor;

        _originalData = originData;

        _softwareViewModelFactory = softwareViewModelFactory;

        Message = Aura.Resources.IncompatibleSoftwareInstalled_Message;

        // Initialize the list of incompatible products.
        _softwareInfos.AddRange(incompatibleProducts.Payload);

        // Each entry reaches its child view model through ExplicitDependency.From. The projection
        // is also given a delegate that calls Cleanup on a child view model.
        SoftwareInfos = _softwareInfos
            .Select(p => _softwareViewModelFactory.Create(ExplicitDependency.From(p)), vm => vm.Cleanup(), true);
    }

    #region Implementation of IIncompatibleSoftwareWarningView

    public string Message { get; }

    #endregion

    [Child]
    public IObservableReadOnlyCollection<ISoftwareInfoViewModel> SoftwareInfos { get; }
}

/// <summary>
/// Represents the view model leveraged by a view that will render a single piece of incompatible software.
/// </summary>
[UsedImplicitly]
internal class SoftwareInfoViewModel : ViewModel, ISoftwareInfoViewModel
{
    private readonly SoftwareInfo _softwareInfo;

    /// <summary>
    /// Initializes a new instance of the <see cref="SoftwareInfoViewModel"/> class.
    /// </summary>
    /// <param name="softwareInfo">The <see cref="SoftwareInfo"/> leveraged to initialize the instance.</param>
    /// <exception cref="ArgumentNullException">The <paramref name="softwareInfo"/> argument is <c>null</c>.</exception>
    public SoftwareInfoViewModel([NotNull] SoftwareInfo softwareInfo)
    {
        Check.NotNull(softwareInfo, nameof(softwareInfo));

        _softwareInfo = softwareInfo;

        UninstallCommand = new DelegateCommand(RunUninstallCommand);
    }

    #region Implementation of ISoftwareInfoViewModel

    /// <inheritdoc />
    public string Name => _softwareInfo.Name;

    /// <inheritdoc />
    public Guid Guid => _softwareInfo.Guid;

    public IPresentationCommand UninstallCommand { get; }

    #endregion

    /// <summary>
    /// The method is static and ignores which entry it belongs to, so every instance opens the same
    /// system page of installed programs.
    /// </summary>
    private static void RunUninstallCommand()
    {
        // On major version 10 and above, the Settings apps page is opened through the ms-settings
        // URI. The returned Process is disposed at once, so nothing waits for the page to close.
        if (Environment.OSVersion.Version.Major >= 10)
        {
            using Process x = Process.Start("ms-settings:appsfeatures");

            return;
        }

        {
            // Older systems get control.exe with the canonical name of Programs and Features. Here
            // too the Process is disposed immediately instead of awaited.
            ProcessStartInfo startInfo = new()
            {
                 FileName = "control.exe",
                 Arguments = "/name Microsoft.ProgramsAndFeatures"
            };

            using Process x = Process.Start(startInfo);
        }
    }
}
