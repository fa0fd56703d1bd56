/*
 * Checks that the shell workflow still reaches the shell view when the service connection comes up
 * right after the workflow first finds it down. Every collaborator except the connection is a stub
 * that does nothing, completes at once, or returns an empty, false or null result.
 * ConnectionComingUp is the only stub with state: its first IsEstablished read raises Establish
 * and then returns false, and every later read returns true. The test expects the splash view as
 * the first navigation and then waits for the shell view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Foundation.Common;
using Foundation.Composition.Lifetimes;
using Foundation.Promotions;
using Foundation.Rpc.Client;
using Foundation.Sdk.Composition.Modularity;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Program.Tests.ClientPlugins;
using Suite.Client.Debugging;
using Suite.Client.Presentation.Startup;
using Suite.Client.Presentation.Update;
using Suite.Client.Presentation.ViewModels;
using Suite.Client.Presentation.Workflows;
using Suite.Client.Presentation.Workflows.Main;
using Suite.Client.Presentation.Workflows.Shell;
using Suite.Client.Update;
using Xunit;

namespace Program.Tests.Client
{
    /// <summary>
    /// The shell's workflow at the client's start: the splash screen, and the shell once the
    /// connection to the service is up.
    /// </summary>
    public sealed class ShellWorkflowTests
    {
        [Fact]
        public async Task ShellIsShownWhenTheConnectionComesUpJustAfterItWasFoundDown()
        {
            var region = new RegionStandIn();
            using var taskQueue = new GlobalTaskQueue();
            // Two separate NoUpdateWalls instances fill the two update wall parameters; neither
            // ever offers a wall.
            var workflow = new ShellWorkflow(region, new Workflows(), new Routines(), new Routines(), new NoMainWorkflow(),
                new ConnectionComingUp(), new NoUpdateWalls(), new NoDebugInfo(), new NoStartupStrategy(),
                new CallingThreadScheduler(), taskQueue, new NoUpdateWalls());

            await workflow.RunAsync();

            // The splash view must come first, since the workflow's first reading found the
            // connection down.
            Assert.Equal(typeof(ISplashViewModel), region.Navigated.First());
            // The shell is awaited rather than asserted at once, because it may be navigated to
            // after RunAsync has returned.
            await Wait.UntilAsync(() => region.Navigated.Contains(typeof(IShellViewModel)));
        }

        /// <summary>
        /// The connection to the service, found down at its first reading and up just after it.
        /// </summary>
        private sealed class ConnectionComingUp : IServiceCommunication
        {
            /// <summary>
            /// Becomes true on the first IsEstablished read and never goes back to false.
            /// </summary>
            private bool _established;

            public event EventHandler Establish;

            /// <summary>
            /// The accessors store nothing, so handlers added to Drop are never raised.
            /// </summary>
            public event EventHandler<DropEventArgs> Drop
            {
                add { }
                remove { }
            }

            public bool IsEstablished
            {
                get
                {
                    if (_established)
                    {
                        return true;
                    }

                    // This is set before Establish is raised. A handler that reads IsEstablished
                    // again gets true, while this first read still returns false.
                    _established = true;
                    Establish?.Invoke(this, EventArgs.Empty);
                    return false;
                }
            }
        }

        private sealed class Workflows : IWorkflowManager
        {
            public event EventHandler CurrentWorkflowsChanged
            {
                add { }
                remove { }
            }

            public IEnumerable<IWorkflow> CurrentWorkflows => Enumerable.Empty<IWorkflow>();

            /// <summary>
            /// Every workflow run reports success at once without running anything.
            /// </summary>
            public Task<bool> RunAsync(IWorkflow workflow, WorkflowRunOptions options = WorkflowRunOptions.None, params ExplicitDependency[] dependencies) => Task.FromResult(true);
        }

        private sealed class Routines : IInitializationRoutines, IChannelInvalidationRoutines
        {
            public void RegisterInitializationRoutine(Task initializationTask)
            {
            }

            public Task WaitForInitializationAsync() => Task.CompletedTask;

            public void RegisterInvalidationRoutine(Func<Task> initializationTask)
            {
            }

            public Task InvalidateAsync() => Task.CompletedTask;
        }

        private sealed class NoMainWorkflow : IFactory<MainWorkflow>
        {
            /// <summary>
            /// Returns null, so this factory never supplies a main workflow.
            /// </summary>
            public MainWorkflow Create(ILifetimeStrategy<MainWorkflow> lifetimeStrategy, params ExplicitDependency[] dependencies) => null;
        }

        private sealed class NoUpdateWalls : IUpdateWallService, IUpdateWallPresenter
        {
            event EventHandler<ValueEventArgs<UpdateWall[]>> IUpdateWallService.UpdateWallRequested
            {
                add { }
                remove { }
            }

            event EventHandler<ValueEventArgs<UpdateWall>> IUpdateWallPresenter.UpdateWallRequested
            {
                add { }
                remove { }
            }

            /// <summary>
            /// The empty array means no update wall is pending. Because CanPresent is false and
            /// Present throws, a run that reached Present would fail the test.
            /// </summary>
            public Task<UpdateWall[]> TryGetUpdateWallAsync() => Task.FromResult(new UpdateWall[0]);

            public bool CanPresent(UpdateWall updateWall) => false;

            public void Present(IWorkflowNavigator workflowNavigator, UpdateWall updateWall) => throw new InvalidOperationException("No update wall is shown here.");
        }

        private sealed class NoDebugInfo : IDebugInfoService
        {
            public event EventHandler DebugInfoRequested
            {
                add { }
                remove { }
            }

            public void RequestDebugInfo()
            {
            }
        }

        private sealed class NoStartupStrategy : IMainWindowStartupStrategy
        {
            public void Execute()
            {
            }
        }
    }
}
