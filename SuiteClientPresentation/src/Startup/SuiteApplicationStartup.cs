/*
 * Starts the application by asking the workflow manager to run a newly created shell workflow.
 * That workflow is the entry point for everything the user sees.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation;
using Suite.Client.Presentation.Workflows;
using Suite.Client.Presentation.Workflows.Shell;

namespace Suite.Client.Presentation.Startup
{
    [SuppressMessage("Microsoft.Usage", "CA1812:InternalClassNeverInstantiated.Global")]
    internal sealed class SuiteApplicationStartup :
        IApplicationStartup
    {
        private readonly IWorkflowManager _workflowManager;
        private readonly IFactory<ShellWorkflow> _shellWorkflowFactory;

        public SuiteApplicationStartup(IWorkflowManager workflowManager, IFactory<ShellWorkflow> shellWorkflowFactory)
        {
            Check.NotNull(workflowManager, nameof(workflowManager));
            Check.NotNull(shellWorkflowFactory, nameof(shellWorkflowFactory));

            _workflowManager = workflowManager;
            _shellWorkflowFactory = shellWorkflowFactory;
        }

        /// <summary>
        /// Because Run is async void, it returns to its caller at the first incomplete await. The
        /// caller therefore does not wait for the shell workflow to finish.
        /// </summary>
        public async void Run()
        {
            // A fresh transient ShellWorkflow is made for each run. Nothing follows the await, so
            // resuming off the captured context has no effect on later code.
            await _workflowManager.RunAsync(_shellWorkflowFactory.CreateTransient())
                .ConfigureAwait(false);
        }
    }
}
