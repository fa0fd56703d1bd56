/*
 * Keeps a stack of workflows for each UI region and coordinates them as they start and end.
 * RunAsync pushes a new workflow, then either pauses or exits the one running under it. The new
 * workflow's Exited handler pops it off the stack and resumes anything it paused. Separately, the
 * region events pause a region's running workflow when the region is unregistered and resume it
 * when the region is registered again. Initialize must run before the region events are seen, and
 * both dictionaries are shared by these paths without locking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Sdk.Presentation.ViewModels.Navigation;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;

namespace Suite.Client.Presentation.Workflows
{
    /// <summary>
    /// Registered as a singleton, so all callers share one set of stacks.
    /// </summary>
    internal sealed class WorkflowManager : IWorkflowManager, Foundation.Composition.IInitializable, IDisposable
    {
        private readonly IRegionRegistrationEvents _regionRegistrationEvents;
        private readonly IRegionManager _regionManager;
        /// <summary>
        /// Each region's stack is created lazily on first lookup and is never removed, even after
        /// the region unregisters.
        /// </summary>
        private readonly Dictionary<Region, Stack<IWorkflow>> _workflowStacks;
        /// <summary>
        /// Holds at most one token per region, from a pause caused by unregistering; it is removed
        /// when the region registers again.
        /// </summary>
        private readonly Dictionary<Region, IWorkflowPauseToken> _pauseTokens;
        private EventHandler _currentWorkflowsChanged;

        public WorkflowManager(IRegionRegistrationEvents regionRegistrationEvents, IRegionManager regionManager)
        {
            _regionRegistrationEvents = Check.NotNull(regionRegistrationEvents, nameof(regionRegistrationEvents));
            _regionManager = Check.NotNull(regionManager, nameof(regionManager));
            _workflowStacks = new Dictionary<Region, Stack<IWorkflow>>();
            _pauseTokens = new Dictionary<Region, IWorkflowPauseToken>();
        }

        public event EventHandler CurrentWorkflowsChanged
        {
            add { _currentWorkflowsChanged += value; }
            remove { _currentWorkflowsChanged -= value; }
        }

        /// <summary>
        /// Yields the top of each non-empty stack whatever its state, so a paused or finished top
        /// still appears here.
        /// </summary>
        public IEnumerable<IWorkflow> CurrentWorkflows =>
            _workflowStacks.SelectMany(pair => pair.Value.Count > 0 ? new[] { pair.Value.Peek() } : Enumerable.Empty<IWorkflow>());

        /// <summary>
        /// Until this runs, region changes are not observed, so no automatic pause or resume
        /// happens.
        /// </summary>
        public void Initialize()
        {
            _regionRegistrationEvents.RegionRegistered += OnRegionRegistered;
            _regionRegistrationEvents.RegionUnregistered += OnRegionUnregistered;
        }

        public void Dispose()
        {
            _regionRegistrationEvents.RegionRegistered -= OnRegionRegistered;
            _regionRegistrationEvents.RegionUnregistered -= OnRegionUnregistered;
        }

        public async Task<bool> RunAsync(IWorkflow workflow, WorkflowRunOptions options, params Foundation.Composition.Lifetimes.ExplicitDependency[] dependencies)
        {
            Check.NotNull(workflow, nameof(workflow));
            // An unregistered region is rejected with false rather than an exception.
            if (!_regionManager.RegisteredRegions.Contains(workflow.Region))
            {
                return false;
            }

            var workflowStack = GetWorkflowStack(workflow.Region);
            var currentWorkflow = GetCurrentWorkflow(workflowStack);

            // Running the same workflow type twice is a no-op that still reports success;
            // comparing by exact runtime type means derived types count as different.
            if (currentWorkflow != null && currentWorkflow.GetType() == workflow.GetType() && !options.HasFlag(WorkflowRunOptions.ForceRun))
            {
                return true;
            }

            IWorkflowPauseToken pauseToken = null;
            // With PauseCurrent, the current workflow stays on the stack under the new one and
            // resumes when the new one exits; otherwise its navigator is asked to exit it.
            if (options.HasFlag(WorkflowRunOptions.PauseCurrent))
            {
                pauseToken = currentWorkflow?.Pause();
            }
            else
            {
                currentWorkflow?.Navigator.ExitWorkflow();
            }

            // A local function captures this workflow's stack and pause token, so each run unwinds
            // only its own pause.
            void OnWorkflowExited(object sender, EventArgs e)
            {
                workflow.Exited -= OnWorkflowExited;
                // Pops whatever is on top, which relies on this workflow still being the top entry
                // when it exits.
                workflowStack.Pop();
                pauseToken?.Resume();
                _currentWorkflowsChanged?.Invoke(this, EventArgs.Empty);
            }

            workflow.Exited += OnWorkflowExited;
            // Pushed before RunAsync so an exit raised during the run finds it on the stack to
            // pop.
            workflowStack.Push(workflow);
            await workflow.RunAsync(dependencies).ConfigureAwait(false);
            // Raised only after the workflow's RunAsync completes, and not on the early-return
            // paths.
            _currentWorkflowsChanged?.Invoke(this, EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// Returns null for an empty stack and also when the top is not Running, such as a paused
        /// or exited workflow.
        /// </summary>
        private static IWorkflow GetCurrentWorkflow(Stack<IWorkflow> workflows)
        {
            if (workflows.Count == 0)
            {
                return null;
            }

            var workflow = workflows.Peek();
            return workflow.State == WorkflowState.Running ? workflow : null;
        }

        private void OnRegionRegistered(object sender, ValueEventArgs<Region> e)
        {
            var region = e.Value;
            // Resumes only workflows paused by an earlier unregister of this same region.
            if (_pauseTokens.TryGetValue(region, out var pauseToken))
            {
                pauseToken.Resume();
                _pauseTokens.Remove(region);
            }
        }

        private void OnRegionUnregistered(object sender, ValueEventArgs<Region> e)
        {
            var region = e.Value;
            // For a region that has never had a workflow, this creates an empty stack as a side
            // effect and pauses nothing.
            var currentWorkflow = GetCurrentWorkflow(GetWorkflowStack(region));
            if (currentWorkflow != null)
            {
                var pauseToken = currentWorkflow.Pause();
                _pauseTokens.Add(region, pauseToken);
            }
        }

        private Stack<IWorkflow> GetWorkflowStack(Region region)
        {
            if (!_workflowStacks.TryGetValue(region, out var stack))
            {
                stack = new Stack<IWorkflow>();
                _workflowStacks.Add(region, stack);
            }

            return stack;
        }
    }
}
