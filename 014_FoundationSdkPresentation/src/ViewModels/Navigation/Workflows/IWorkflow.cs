using System;
using System.Threading.Tasks;
using Foundation.Composition.Lifetimes;

namespace Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows
{
    /// <summary>
    /// A sequence of pages shown in one region; it runs until it exits and may be paused and
    /// resumed in between.
    /// </summary>
    public interface IWorkflow
    {
        event EventHandler Exited;

        Region Region { get; }

        WorkflowState State { get; }

        IWorkflowNavigator Navigator { get; }

        Task RunAsync(params ExplicitDependency[] dependencies);

        /// <summary>
        /// Gives the region back while keeping the history; the token resumes the workflow.
        /// </summary>
        IWorkflowPauseToken Pause();
    }
}
