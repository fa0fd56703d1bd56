using Foundation.Annotations;
using Foundation.Common.Collections;
using Foundation.Composition;
using Foundation.Composition.Annotations;
using Foundation.Composition.Extensibility;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Suite.Client.Localization.Properties.Aura;
using Suite.Client.Presentation.ViewModels.Header;
using Suite.Client.Presentation.ViewModels.Menu;
using Suite.Client.Presentation.Workflows;

namespace Suite.Client.Presentation.ViewModels;

/// <summary>
///     A view model which manages the functionality of the debug view.
/// </summary>
internal sealed class DebugViewModel : ViewModel, IDebugViewModel
{
    private IHeaderViewModel _header;

    private readonly IObservableReadOnlyCollection<IDebugItemViewModel> _debugItems;
    private readonly IPresentationCommand _backCommand;

    /// <summary>
    ///     Initializes a new instance of the <see cref="DebugViewModel" /> class.
    /// </summary>
    /// <param name="debugItemRegister">
    ///     The plugin catalog providing the debug view models.
    /// </param>
    /// <param name="workflowDataAcceptor">
    ///     The workflow data acceptor which is used to submit the view state when leaving the view.
    /// </param>
    public DebugViewModel(IPluginCatalog<IFactory<IDebugItemViewModel>> debugItemRegister,
                          IWorkflowDataAcceptor workflowDataAcceptor)
    {
        // Only the plugin catalog is checked here; the workflow data acceptor is captured
        // unchecked by the back command, so a null acceptor fails only when the command runs.
        Check.NotNull(debugItemRegister, nameof(debugItemRegister));
        // Each plugin factory is turned into one item through a projection of the plugin
        // collection, so the debug list follows the catalog's contents; with no plugins the list
        // is empty.
        _debugItems = ObservableCollectionExtensions.Select(debugItemRegister.Plugins, factory => factory.Create());
        // Going back submits the state of this view model, so whatever the workflow reads from it
        // must be set before the command runs.
        _backCommand = new AsyncCommand(() => workflowDataAcceptor.SubmitAsync(WorkflowData.From(this)));
    }

    /// <summary>
    ///     Gets or sets the header view model.
    /// </summary>
    /// <value>
    ///     The header view model.
    /// </value>
    [Externally, Child]
    public IHeaderViewModel Header
    {
        get => _header;
        // The setter is private and this class never assigns it; the Externally annotation marks
        // the header as supplied from outside, so it may be null until then.
        private set => _header = value;
    }

    /// <summary>
    ///     Gets the debug items.
    /// </summary>
    /// <value>
    ///     The debug items.
    /// </value>
    [Child]
    public IObservableReadOnlyCollection<IDebugItemViewModel> DebugItems => _debugItems;

    /// <summary>
    ///     Gets the back command.
    /// </summary>
    /// <value>
    ///     The back command.
    /// </value>
    public IPresentationCommand BackCommand => _backCommand;
}
