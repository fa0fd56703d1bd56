/*
 * Decides what the shell region shows: a splash screen while the service connection is down, an
 * update wall the server reports and the presenter can present, a debug view on request, and
 * otherwise the shell content, which starts the main workflow a single time. OnRunAsync shows the
 * first splash, waits for initialization, then attaches connection, update wall and debug
 * handlers, which OnExit later detaches. Connection events are handed to the global task queue
 * instead of running inline, and most view changes are sent through the UI thread scheduler. Data
 * submitted by the update wall or debug view picks the next content from the current connection
 * state.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using NLog;

using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Threading;
using Foundation.Composition;
using Foundation.Composition.Lifetimes;
using Foundation.Promotions;
using Foundation.Rpc.Client;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Composition.Modularity;
using Foundation.Sdk.Presentation;
using Foundation.Sdk.Presentation.Threading;
using Foundation.Sdk.Presentation.ViewModels.Navigation;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Suite.Client.Debugging;
using Suite.Client.Presentation.ViewModels;
using Suite.Client.Presentation.Startup;
using Suite.Client.Presentation.Workflows.Main;
using Suite.Client.Presentation.Update;
using Suite.Client.Update;

using Workflow = Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows.Workflow;

namespace Suite.Client.Presentation.Workflows.Shell
{
    /// <summary>
    /// Workflow bound to the shell region; its only mutable state is the _initialized flag.
    /// </summary>
    internal sealed class ShellWorkflow : Workflow
    {
        // Static Fields

        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();


        // Instance Fields

        private readonly IWorkflowManager             _workflowManager;
        private readonly IFactory<MainWorkflow>       _mainWorkflowFactory;
        private readonly IServiceCommunication        _serviceCommunication;
        private readonly IUpdateWallService           _updateWallService;
        private readonly IDebugInfoService            _debugInfoService;
        private readonly IMainWindowStartupStrategy   _mainWindowStartupStrategy;
        private readonly IUIThreadScheduler           _mainThreadScheduler;
        private readonly IInitializationRoutines      _initializationRoutines;
        private readonly IChannelInvalidationRoutines _channelInvalidationRoutines;
        /// <summary>
        /// Typed as ITaskQueue but filled from the IGlobalTaskQueue constructor argument; the
        /// connection handlers put their work here instead of running it in the event call.
        /// </summary>
        private readonly ITaskQueue                   _taskQueue;
        private readonly IUpdateWallPresenter         _updateWallPresenter;

        /// <summary>
        /// Set once the main workflow has been started and never reset, so showing shell content
        /// again after a drop and a reconnect does not start a second main workflow.
        /// </summary>
        private bool _initialized;
        

        // Constructors

        public ShellWorkflow(IRegionLeasing regionLeasing, 
                             IWorkflowManager workflowManager,
                             IInitializationRoutines initializationRoutines,
                             IChannelInvalidationRoutines channelInvalidationRoutines,
                             IFactory<MainWorkflow> mainWorkflowFactory,
                             IServiceCommunication serviceCommunication, 
                             IUpdateWallService updateWallService,
                             IDebugInfoService debugInfoService,
                             IMainWindowStartupStrategy mainWindowStartupStrategy,
                             IUIThreadScheduler mainThreadScheduler,
                             IGlobalTaskQueue globalTaskQueue,
                             IUpdateWallPresenter updateWallPresenter)
            : base(regionLeasing)
        {
            // regionLeasing is passed straight to the base constructor and is not checked in this
            // class.
            Check.NotNull(workflowManager, nameof(workflowManager));
            Check.NotNull(mainWorkflowFactory, nameof(mainWorkflowFactory));
            Check.NotNull(initializationRoutines, nameof(initializationRoutines));
            Check.NotNull(channelInvalidationRoutines, nameof(channelInvalidationRoutines));
            Check.NotNull(serviceCommunication, nameof(serviceCommunication));
            Check.NotNull(updateWallService, nameof(updateWallService));
            Check.NotNull(debugInfoService, nameof(debugInfoService));
            Check.NotNull(mainWindowStartupStrategy, nameof(mainWindowStartupStrategy));
            Check.NotNull(mainThreadScheduler, nameof(mainThreadScheduler));
            Check.NotNull(globalTaskQueue, nameof(globalTaskQueue));
            Check.NotNull(updateWallPresenter, nameof(updateWallPresenter));

            _workflowManager = workflowManager;
            _mainWorkflowFactory = mainWorkflowFactory;
            _serviceCommunication = serviceCommunication;
            _updateWallService = updateWallService;
            _debugInfoService = debugInfoService;
            _mainWindowStartupStrategy = mainWindowStartupStrategy;
            _mainThreadScheduler = mainThreadScheduler;
            _initializationRoutines = initializationRoutines;
            _channelInvalidationRoutines = channelInvalidationRoutines;
            _taskQueue = globalTaskQueue;
            _updateWallPresenter = updateWallPresenter;
        }


        // Workflow implementation

        public override Region Region => PresentationRegions.Shell;

        protected override async Task OnRunAsync(params ExplicitDependency[] dependencies)
        {
            // true marks the first splash; it reaches the splash view model through SplashData.
            ShowSplashViewModel(true);

            _mainWindowStartupStrategy.Execute();
            Logger.Info("ShellWorkflow is starting...");

            // Because of ConfigureAwait(false), the code after this may continue off the UI
            // thread, so later view changes here go through _mainThreadScheduler.
            await _initializationRoutines
                 .WaitForInitializationAsync()
                 .ConfigureAwait(false);

            // The connection events are subscribed after the wait above, so a connection made
            // during it is not handled twice, but before the IsEstablished check, so a connection
            // that comes up just after the check still reaches the Establish handler.
            _serviceCommunication.Establish += OnServiceCommunicationEstablish;
            _serviceCommunication.Drop += OnServiceCommunicationDrop;

            // A connection already up is handled now; otherwise the Establish handler attached
            // above prepares the main view when it arrives.
            if (_serviceCommunication.IsEstablished)
            {
                Logger.Info("Prepare main view...");
                await PrepareMainViewAsync().ConfigureAwait(false);
            }
            else
            {
                Logger.Info("Communication is not established => navigation will be triggered after establishing");
            }

            // These handlers are attached only after any first main view preparation has finished,
            // so update wall and debug requests cannot interleave with it.
            _updateWallService.UpdateWallRequested += OnUpdateWallRequested;
            _updateWallPresenter.UpdateWallRequested += OnUpdateWallRequestedByUpdateWallPresenter;

            _debugInfoService.DebugInfoRequested += OnDebugInfoRequested;
        }

        /// <summary>
        /// Removes each handler OnRunAsync attached before running the base exit logic.
        /// </summary>
        protected override void OnExit()
        {
            _serviceCommunication.Establish -= OnServiceCommunicationEstablish;
            _serviceCommunication.Drop -= OnServiceCommunicationDrop;

            _updateWallService.UpdateWallRequested -= OnUpdateWallRequested;
            _updateWallPresenter.UpdateWallRequested -= OnUpdateWallRequestedByUpdateWallPresenter;

            _debugInfoService.DebugInfoRequested -= OnDebugInfoRequested;

            base.OnExit();
        }

        /// <summary>
        /// The base submission runs first; then the sender's view model type picks the next
        /// content, and data from any other sender needs no extra step here.
        /// </summary>
        protected override async Task OnSubmitAsync<TData>(TData data)
        {
            await base.OnSubmitAsync(data).ConfigureAwait(false);

            // Leaving the update wall: connected means shell content, otherwise the splash; the
            // server's update walls are not fetched again on this path.
            if (data is WorkflowData { Sender: IUpdateWallViewModel })
            {
                if (_serviceCommunication.IsEstablished)
                {
                    await ShowShellAsync().ConfigureAwait(false);
                }
                else
                {
                    ShowSplashViewModel();
                }
            }
            // Check if the debug viewmodel is the sender of the data
            else if (data is WorkflowData { Sender: IDebugViewModel })
            {
                // Check if connection is established => if not show the splashscreen
                if (_serviceCommunication.IsEstablished)
                {
                    // get all update walls from the server
                    var updateWalls = await _updateWallService.TryGetUpdateWallAsync()
                                                          .ConfigureAwait(false);

                    // The first wall the presenter can present wins; walls it cannot present are
                    // skipped, and an empty result leads to the shell branch.
                    var updateWall = updateWalls.FirstOrDefault(_updateWallPresenter. CanPresent);

                    // check if an update wall is present
                    if (updateWall != default(UpdateWall))
                    {
                        // when an update wall is present, show it
                        _mainThreadScheduler.Invoke(() => ShowUpdateWall(updateWall));
                    }
                    else
                    {
                        // otherwise, show the shell content
                        await _mainThreadScheduler.InvokeAsync(ShowShellAsync)
                                                  .ConfigureAwait(false);
                    }
                }
                else
                {
                    // Show the splashscreen because the connection isn't established 
                    _mainThreadScheduler.Invoke(() => ShowSplashViewModel());
                }
            }
        }


        // Methods

        private void OnServiceCommunicationEstablish(object sender, EventArgs e)
        {
            Logger.Info("Service communication was established => prepare main view...");

            // The handler does not await anything; channel invalidation, the update wall fetch and
            // navigation run later as a queued task.
            _taskQueue.Enqueue(PrepareMainViewAsync);
        }

        private void OnServiceCommunicationDrop(object sender, DropEventArgs e)
        {
            Logger.Info("Service communication was dropped => prepare login view...");

            // Queued like the Establish work, so the splash is shown in order behind any main view
            // preparation already waiting in the queue.
            _taskQueue.Enqueue(ShowSplashViewModelOnUIThread);
        }

        private void OnUpdateWallRequested(object sender, ValueEventArgs<UpdateWall[]> e)
        {
            // Walls the presenter cannot show are ignored; when none qualifies, the current
            // content is left unchanged.
            var updateWall = e.Value.FirstOrDefault(_updateWallPresenter.CanPresent);

            // check if an update wall is present
            if (updateWall != default(UpdateWall))
            {
                _mainThreadScheduler.Invoke(() => ShowUpdateWall(updateWall));
            }
        }

        /// <summary>
        /// Shows the given wall directly, without the CanPresent filter the other paths apply.
        /// </summary>
        private void OnUpdateWallRequestedByUpdateWallPresenter(object sender, ValueEventArgs<UpdateWall> e)
        {
            ShowUpdateWall(e.Value);
        }

        private void OnDebugInfoRequested(object sender, EventArgs e)
        {
            ShowDebugInfo();
        }

        /// <summary>
        /// Wraps the scheduler call so it fits the task queue's Enqueue.
        /// </summary>
        private void ShowSplashViewModelOnUIThread()
        {
            _mainThreadScheduler.Invoke(() => ShowSplashViewModel());
        }

        /// <summary>
        /// Invalidates the channel first, then checks the connection again because it may have
        /// dropped during that await; if it is no longer established, the method shows nothing.
        /// </summary>
        private async Task PrepareMainViewAsync()
        {
            await _channelInvalidationRoutines.InvalidateAsync().ConfigureAwait(false);

            if (_serviceCommunication.IsEstablished)
            {
                // get all update walls from the server
                var updateWalls = await _updateWallService.TryGetUpdateWallAsync()
                                                      .ConfigureAwait(false);

                // Same selection as the debug path: the first presentable wall is used, and no
                // wall means the shell is shown.
                var updateWall = updateWalls.FirstOrDefault(_updateWallPresenter.CanPresent);

                // check if an update wall is present
                if (updateWall != default(UpdateWall))
                {
                    _mainThreadScheduler.Invoke(() => ShowUpdateWall(updateWall));
                    // Returning here keeps the shell navigation from replacing the update wall
                    // just requested.
                    return;
                }

                // ShowShellAsync runs through the scheduler and is awaited, so the main workflow
                // run completes before preparation finishes.
                await _mainThreadScheduler.InvokeAsync(ShowShellAsync).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Navigation and the main workflow start happen only when shell content is not already
        /// current, so a repeated call changes nothing.
        /// </summary>
        private async Task ShowShellAsync()
        {
            // Check if the current content is already shell content
            if (CurrentContentType != typeof(IShellViewModel))
            {
                // otherwise, navigate to the shell content
                Navigator.Navigate<IShellViewModel>();

                await RunMainWorkflowAsync().ConfigureAwait(false);
            }
        }

        private async Task RunMainWorkflowAsync()
        {
            // The main workflow is started only once
            if (!_initialized)
            {
                // The flag is set before the await, so a second call made while RunAsync is still
                // pending does not start another main workflow.
                _initialized = true;

                // Each start uses a new transient MainWorkflow instance from the factory.
                await _workflowManager.RunAsync(_mainWorkflowFactory.CreateTransient(), WorkflowRunOptions.None)
                                      .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// When the splash is already current nothing happens, so isFirstSplash is ignored; for
        /// example, a drop while the first splash is still up leaves that splash as it is.
        /// </summary>
        private void ShowSplashViewModel(bool isFirstSplash = false)
        {
            // Check if the current content type is already the splashscreen
            if (CurrentContentType != typeof(ISplashViewModel))
            {
                // Create data to display the first splashscreen
                var splashData = new SplashData { IsFirstSplash = isFirstSplash };

                // otherwise, navigate to splash contents
                Navigator.Navigate<ISplashViewModel>(ExplicitDependency.From(splashData));
            }
        }

        /// <summary>
        /// Present receives this workflow's Navigator and does the navigation itself; skipped while
        /// the update wall is current, so a second wall does not replace the one shown.
        /// </summary>
        private void ShowUpdateWall(UpdateWall wall)
        {
            // Check if the current content is already the update wall
            if (CurrentContentType != typeof(IUpdateWallViewModel))
            {
                // Sent through the scheduler again even though most callers already invoke this
                // method through it.
                _mainThreadScheduler.Invoke(() => _updateWallPresenter.Present(Navigator, wall));
            }
        }
        
        /// <summary>
        /// Called straight from the DebugInfoRequested handler, on whatever thread raised that
        /// event, without going through the scheduler.
        /// </summary>
        private void ShowDebugInfo()
        {
            // Check if the current content is already the debugview
            if (CurrentContentType != typeof(IDebugViewModel))
            {
                // otherwise, navigate to the debug content
                Navigator.Navigate<IDebugViewModel>();
            }
        }
    }
}
