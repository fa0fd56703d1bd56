/*
 * View model for a scan that found no threats. It exposes a details child view model and a done
 * command. Running the command submits this instance as workflow data to the acceptor given at
 * construction.
 */
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Annotations;
using Foundation.Composition.Annotations;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Suite.Client.Presentation.ViewModels;
using Suite.Client.Presentation.Workflows;

using Foundation.Sdk.Presentation.Composition;
namespace Suite.Client.Av.Presentation.ViewModels
{
    /// <inheritdoc cref="IScanResultNoThreatsViewModel"/>
    internal sealed class ScanResultNoThreatsViewModel : ViewModel, IScanResultNoThreatsViewModel
    {
        /// <summary>
        /// The default! initializer only silences the nullable warning. The field holds null until
        /// Details is assigned.
        /// </summary>
        private IScanInfoViewModel scanInfoViewModel = default!;
        private readonly IPresentationCommand doneCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="ScanResultNoThreatsViewModel" /> class.
        /// </summary>
        /// <param name="workflowDataAcceptor">The workflow data service.</param>
        public ScanResultNoThreatsViewModel(IWorkflowDataAcceptor workflowDataAcceptor)
        {
            // The lambda captures this and the acceptor. Each run submits the current instance,
            // with whatever Details holds at that moment.
            this.doneCommand = new AsyncCommand(() => workflowDataAcceptor.SubmitAsync(WorkflowData.From(this)));
        }

        /// <inheritdoc/>
        [Child, Externally]
        public IScanInfoViewModel Details
        {
            get => scanInfoViewModel;
            // The setter is private and no code in this class calls it, so Details returns null
            // until it is assigned.
            private set => scanInfoViewModel = value;
        }

        /// <inheritdoc/>
        public IPresentationCommand DoneCommand
        {
            get { return this.doneCommand; }
        }
    }
}
