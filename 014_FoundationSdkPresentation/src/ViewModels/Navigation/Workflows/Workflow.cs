/*
 * Drives a screen-by-screen workflow inside one region and keeps a journal of visited screens so
 * it can navigate back, pause and resume. RunAsync leases region navigation, sets the state to
 * Running and hands control to the subclass's OnRunAsync. Each navigation trims the journal,
 * pushes an entry that can replay the navigation, and sends a view model to the leased region.
 * Submitted data is appended to the top entry, so replaying that entry passes it back in. Pause
 * releases the lease; the returned token re-leases it and replays the top entry. Exit clears the
 * region, disposes every entry and raises Exited.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Extensions;
using Foundation.Common.Primitives;
using Foundation.Composition.Lifetimes;
using NLog;

namespace Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows
{
    public abstract class Workflow : IWorkflow, IWorkflowDataAcceptor, IWorkflowNavigator
    {
        #region Fields

        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Used on every run and resume to obtain fresh region navigation for Region.
        /// </summary>
        private readonly IRegionLeasing regionLeasing;
        /// <summary>
        /// Built once; exposes this workflow as data acceptor and navigator to every view model it
        /// navigates to.
        /// </summary>
        private readonly ExplicitDependency[] defaultDependencies;
        /// <summary>
        /// The top entry is the screen currently shown. The stack also serves as the lock for every
        /// access to it.
        /// </summary>
        private readonly Stack<JournalBackStack> journalBackStack;
        /// <summary>
        /// Non-null only between Run or Resume and Pause or Exit; the null-conditional calls make
        /// region navigation a no-op at other times.
        /// </summary>
        private IOwnership<IRegionNavigation> regionNavigationOwnScope;
        private WorkflowState state;

        #endregion

        #region Events

        public event EventHandler Exited;

        #endregion

        #region Ctors

        protected Workflow([NotNull] IRegionLeasing regionLeasing)
        {
            Check.NotNull(regionLeasing, nameof(regionLeasing));

            this.regionLeasing = regionLeasing;

            defaultDependencies = new[]
            {
                ExplicitDependency.From<IWorkflowDataAcceptor>(this, false), 
                ExplicitDependency.From<IWorkflowNavigator>(this, false)
            };

            journalBackStack = new Stack<JournalBackStack>();
        }

        #endregion

        #region Props

        public IWorkflowNavigator Navigator => this;

        public WorkflowState State
        {
            get => state;
            // Logs and assigns only on a real transition, so repeated assignments of the same
            // state leave no log line.
            private set
            {
                if (state != value)
                {
                    Logger.Info("{0} - {1} -> {2}", GetType().Name, state, value);
                    state = value;
                }
            }
        }

        protected Type CurrentContentType
        {
            get
            {
                lock (journalBackStack)
                {
                    // Null before the first navigation and after the journal has been reset.
                    return journalBackStack.Count > 0 ? journalBackStack.Peek().TargetType : null;
                }
            }
        }

        #endregion

        #region Methods

        public async Task RunAsync(params ExplicitDependency[] dependencies)
        {
            // Only a running workflow is rejected, so a paused or exited one can be run again;
            // after an exit the journal starts empty because ExitWorkflow reset it.
            if (State == WorkflowState.Running)
            {
                throw new InvalidOperationException("Running already!");
            }

            // Set before leasing and before CanRunAsync, so navigations made from OnRunAsync pass
            // the Running checks.
            State = WorkflowState.Running;
            regionNavigationOwnScope = regionLeasing.LeaseRegionNavigation(Region);

            if (await CanRunAsync().ConfigureAwait(false))
            {
                await OnRunAsync(dependencies).ConfigureAwait(false);
                return;
            }

            // When the precondition fails, exiting releases the lease just taken and still raises
            // Exited.
            Navigator.ExitWorkflow();
        }

        public IWorkflowPauseToken Pause()
        {
            if (State != WorkflowState.Running)
            {
                throw new InvalidOperationException("Can only pause a running workflow!");
            }

            // While paused, Navigate and NavigateBack return early, but Push still appends data to
            // the top entry.
            regionNavigationOwnScope?.Dispose();
            regionNavigationOwnScope = null;
            State = WorkflowState.Paused;

            return new PauseToken(this);
        }

        protected virtual Task OnSubmitAsync<TData>([CanBeNull] TData data) => Task.CompletedTask;

        protected virtual void OnExit()
        {
        }

        protected virtual void OnNavigated(Type targetType)
        {

        }

        protected virtual Task<bool> CanRunAsync() => Task.FromResult(true);

        /// <summary>
        /// Each popped entry is disposed, releasing its workflow-owned data and that of its
        /// companion.
        /// </summary>
        protected void ResetNavigationStack()
        {
            lock (journalBackStack)
            {
                while (journalBackStack.Count > 0)
                {
                    journalBackStack.Pop().Dispose();
                }
            }
        }

        #endregion

        #region Abstracts

        public abstract Region Region { get; }

        protected abstract Task OnRunAsync(params ExplicitDependency[] dependencies);

        #endregion

        #region Aggregations

        /// <summary>
        /// Data is recorded in the journal before the hook runs, so a later replay of this entry
        /// includes it even if the hook navigates away.
        /// </summary>
        async Task IWorkflowDataAcceptor.SubmitAsync<TData>(TData data)
        {
            ((IWorkflowDataAcceptor) this).Push(data);
            await OnSubmitAsync(data).ConfigureAwait(false);
        }

        void IWorkflowDataAcceptor.Push<TData>(TData data)
        {
            // After exit, data is dropped. Otherwise a current entry is required, because
            // Stack.Peek throws InvalidOperationException on an empty stack.
            if (State == WorkflowState.Exited)
            {
                return;
            }

            lock (journalBackStack)
            {
                // Appended after the entry's existing dependencies and later passed back to the
                // same view model type when this entry is replayed.
                journalBackStack.Peek().AddStackData(data);
            }
        }

        void IWorkflowNavigator.Navigate<T>(params ExplicitDependency[] dependencies)
        {
            if (State != WorkflowState.Running)
            {
                return;
            }

            // Drops any earlier visit to the same type, so returning to a screen does not leave
            // two entries for it.
            TrimStackUntil(typeof(T));

            // The stored entry keeps clones for replay; its action, NavigateCore, re-enters this
            // method, so a replay repeats trimming, pushing and cloning.
            var journal =
                new JournalBackStack(
                    typeof(T),
                    NavigateCore<T>,
                    dependencies.Select(dependency => SelectDependency<T>(dependency))
                                .ToReadOnlyCollection(dependencies.Length),
                    this);

            lock (journalBackStack)
            {
                // Pushed before the region navigates, so OnNavigated and CurrentContentType
                // already see T on top.
                journalBackStack.Push(journal);
            }

            // A second entry performs the actual region navigation; it gets its own clones of
            // workflow-owned data, which the displayed screen keeps using, so they are released
            // together with the journal entry, not the ones kept in the journal alone.
            var d = new JournalBackStack(
                                typeof(T),
                                NavigateSubCore<T>,
                                dependencies.Select(ticket => SelectDependency<T>(ticket)).ToReadOnlyCollection(dependencies.Length),
                                this);
            journal.Companion = d;

            // The view model receives the workflow as acceptor and navigator ahead of the caller's
            // dependencies.
            d.Navigate(Enumerable.Distinct(Enumerable.Concat(GetDefaultDependencies(), d.Dependencies)));
        }

        void IWorkflowNavigator.Navigate<T>(Func<IEnumerable<ExplicitDependency>, T> factory)
        {
            if (State != WorkflowState.Running)
            {
                return;
            }

            // The factory gets only the workflow's own dependencies, never data pushed to earlier
            // entries.
            var dependencies = GetDefaultDependencies();
            var vm = factory(dependencies);

            // This temporary entry only routes the navigation through JournalBackStack.Navigate
            // for logging and OnNavigated. It holds no dependencies, so disposing it releases
            // nothing. It runs before trimming and pushing, so OnNavigated still sees the previous
            // top entry.
            using (var currentEntry = new JournalBackStack(
                        typeof(T),
                        d => regionNavigationOwnScope?.Owned.Navigate(vm),
                        Array.Empty<ExplicitDependency>(), this))
            {
                currentEntry.Navigate(Enumerable.Empty<ExplicitDependency>());

                TrimStackUntil(typeof(T));

                // Replaying this entry calls the factory again and builds a new view model; the
                // dependencies passed at replay are ignored.
                var nextEntry = new JournalBackStack(
                    typeof(T), d => Navigator.Navigate<T>(factory),
                    Array.Empty<ExplicitDependency>(), this);

                lock (journalBackStack)
                {
                    journalBackStack.Push(nextEntry);
                }
            }
        }

        bool IWorkflowNavigator.CanNavigateBack()
        {
            lock (journalBackStack)
            {
                // The top entry is the current screen, so going back needs at least one entry
                // below it.
                return journalBackStack.Count > 1;
            }
        }

        void IWorkflowNavigator.NavigateBack()
        {
            if (State != WorkflowState.Running)
            {
                return;
            }

            JournalBackStack journal = null;

            try
            {
                lock (journalBackStack)
                {
                    var current = journalBackStack.Pop();

                    // Disposing the current entry releases the clones the displayed screen was
                    // using, including its companion's.
                    current.Dispose();

                    // move to next entry
                    if (journalBackStack.Count > 0)
                    {
                        // The previous entry is popped as well because replaying it pushes a fresh
                        // entry. For example, [A, B] with B on top becomes empty, A is replayed
                        // and pushed again as [A'], and the old A is disposed in the finally
                        // block.
                        journal = journalBackStack.Pop();
                    }
                }

                // With no previous entry, going back leaves the workflow.
                if (journal != null)
                {
                    var dependencies = Enumerable.Concat(GetDefaultDependencies(), journal.Dependencies);

                    journal.Navigate(dependencies);

                    return;
                }

                ((IWorkflowNavigator) this).ExitWorkflow();
            }
            finally
            {
                journal?.Dispose();
            }
        }

        void IWorkflowNavigator.ExitWorkflow()
        {
            // Repeated calls do nothing. The region is cleared before the lease is released, and
            // the state becomes Exited before handlers and OnExit run, so data pushed from them is
            // ignored.
            if (State != WorkflowState.Exited)
            {
                regionNavigationOwnScope?.Owned.Clear();
                regionNavigationOwnScope?.Dispose();
                regionNavigationOwnScope = null;

                ResetNavigationStack();

                State = WorkflowState.Exited;

                Exited?.Invoke(this, EventArgs.Empty);

                OnExit();
            }
        }

        #endregion

        #region Tools

        private IEnumerable<ExplicitDependency> GetDefaultDependencies()
        {
            return defaultDependencies;
        }

        private void TrimStackUntil(Type targetType)
        {
            // Example: for [A, B, C] with C on top, trimming to B pops C and B, disposes both and
            // leaves [A]. Trimming to D, which is absent, pops all three and pushes them back in
            // the original order.
            var cleared = new Stack<JournalBackStack>();

            lock (journalBackStack)
            {
                while (journalBackStack.Count > 0)
                {
                    var item = journalBackStack.Pop();

                    cleared.Push(item);

                    if (item.TargetType == targetType)
                    {
                        cleared.DisposeAll();
                        return;
                    }
                }

                while (cleared.Count > 0)
                {
                    var item = cleared.Pop();

                    journalBackStack.Push(item);
                }
            }
        }

        private void NavigateCore<T>(IEnumerable<ExplicitDependency> dependencies) where T : class, IViewModel
        {
            // Goes through the navigator interface rather than the region, so replaying an entry
            // rebuilds the journal as a fresh navigation would.
            Navigator.Navigate<T>(dependencies.ToArray());
        }

        private void NavigateSubCore<T>(IEnumerable<ExplicitDependency> dependencies) where T : class, IViewModel
        {
            // on the workflow owned scope
            regionNavigationOwnScope?.Owned.Navigate<T>(dependencies.ToArray());
        }

        private static ExplicitDependency SelectDependency<T>(ExplicitDependency dependency) where T : class, IViewModel
        {
            // Workflow-owned values are cloned with the same service type and override flag, so
            // each journal entry disposes only its own copies. Other values are shared as they
            // are.
            var workflowOwnedData = dependency.Value as IWorkflowOwnedData;

            if (workflowOwnedData != null)
            {
                return new ExplicitDependency(
                    dependency.ServiceType,
                    workflowOwnedData.Clone(),
                    dependency.CanOverrideRegistration);
            }

            return dependency;
        }

        private void InternalResume()
        {
            // A second Resume on the same token throws here, because the first one set the state
            // back to Running.
            if (State != WorkflowState.Paused)
            {
                throw new InvalidOperationException("Can only resume a paused workflow!");
            }

            regionNavigationOwnScope = regionLeasing.LeaseRegionNavigation(Region);
            State = WorkflowState.Running;

            JournalBackStack journal = null;
            try
            {
                lock (journalBackStack)
                {
                    // At least one entry is expected. The top entry is replayed, which pushes a
                    // fresh copy, and the old one is disposed afterwards.
                    journal = journalBackStack.Pop();
                }

                var dependencies = Enumerable.Concat(GetDefaultDependencies(), journal.Dependencies);

                journal.Navigate(dependencies);
            }
            finally
            {
                journal?.Dispose();
            }
        }

        #endregion

        #region Aggregates

        /// <summary>
        /// Holds the workflow so that Resume can reach its private InternalResume.
        /// </summary>
        private sealed class PauseToken : IWorkflowPauseToken
        {
            private readonly Workflow workflow;

            public PauseToken(Workflow workflow)
            {
                this.workflow = workflow;
            }

            public void Resume()
            {
                workflow.InternalResume();
            }
        }

        /// <summary>
        /// Records one visit: the target type, an action that performs or replays the navigation,
        /// and the dependencies to pass again. It owns the workflow-owned data among those
        /// dependencies.
        /// </summary>
        private sealed class JournalBackStack : IDisposable
        {
            private readonly Type targetType;
            private readonly Action<IEnumerable<ExplicitDependency>> action;
            private readonly Workflow workflow;
            private readonly List<ExplicitDependency> dependencies;

            public JournalBackStack(
                Type targetType,
                Action<IEnumerable<ExplicitDependency>> action,
                IReadOnlyCollection<ExplicitDependency> dependencies,
                Workflow workflow)
            {
                Check.NotNull(targetType, nameof(targetType));
                Check.NotNull(action, nameof(action));
                Check.NotNull(dependencies, nameof(dependencies));
                Check.NotNull(workflow, nameof(workflow));

                this.targetType = targetType;
                this.action = action;
                this.workflow = workflow;
                // Copied so that AddStackData never changes the caller's collection.
                this.dependencies = new List<ExplicitDependency>(dependencies);
            }

            public Type TargetType => targetType;

            public JournalBackStack Companion { get; set; }

            public IReadOnlyCollection<ExplicitDependency> Dependencies => dependencies;

            /// <summary>
            /// OnNavigated is called only after the action returns, so it does not run if the
            /// navigation throws.
            /// </summary>
            public void Navigate(IEnumerable<ExplicitDependency> entryDependencies)
            {
                Logger.Info(CultureInfo.InvariantCulture, "Navigate to {0}", targetType.Name);

                action(entryDependencies);

                workflow.OnNavigated(targetType);
            }

            public void AddStackData<TData>(TData data) where TData : class
            {
                dependencies.Add(ExplicitDependency.From<TData>(data, true));
            }

            public override string ToString()
            {
                return targetType.Name;
            }

            /// <summary>
            /// Disposes only workflow-owned values, then the companion entry that carries the
            /// clones used by the shown screen.
            /// </summary>
            public void Dispose()
            {
                foreach (var dependency in dependencies)
                {
                    if (dependency.Value is IWorkflowOwnedData data)
                    {
                        data.Dispose();
                    }
                }

                Companion?.Dispose();
            }
        }

        #endregion
    }
}
