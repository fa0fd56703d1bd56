/*
 * Gives callers a RunAsync overload that runs a workflow with no run options.
 */
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;

namespace Suite.Client.Presentation.Workflows
{
    public static class WorkflowManagerExtensions
    {
        public static Task<bool> RunAsync(
            this IWorkflowManager workflowManager,
            IWorkflow workflow,
            params ExplicitDependency[] dependencies)
        {
            Check.NotNull(workflowManager, nameof(workflowManager));
            // Passing None means a workflow of the same type that is already running is kept, and
            // any other running one is exited rather than paused.
            return workflowManager.RunAsync(
                workflow: workflow,
                options: WorkflowRunOptions.None,
                dependencies: dependencies);
        }
    }
}
