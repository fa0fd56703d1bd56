using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;

namespace Suite.Client.Presentation.Workflows
{
    /// <summary>
    /// Flags enum, so ForceRun and PauseCurrent can be combined (value 3); None must stay zero.
    /// </summary>
    [Flags]
    public enum WorkflowRunOptions
    {
        None = 0,
        ForceRun = 1,
        PauseCurrent = 2
    }

    public interface IWorkflowManager
    {
        /// <summary>
        /// Raised when the set returned by CurrentWorkflows changes; read the property again rather
        /// than caching it.
        /// </summary>
        event EventHandler CurrentWorkflowsChanged;

        /// <summary>
        /// A currently active workflows.
        /// </summary>
        IEnumerable<IWorkflow> CurrentWorkflows { get; }

        /// <summary>
        /// Runs a workflow.
        /// </summary>
        /// <param name="workflow">Workflow to run.</param>
        /// <param name="options">Options used to run the workflow.</param>
        /// <param name="dependencies">Optional dependencies used by the workflow.</param>
        Task<bool> RunAsync(
            IWorkflow workflow, 
            WorkflowRunOptions options = WorkflowRunOptions.None,            
            params ExplicitDependency[] dependencies);
    }
}
