/*
 * Watches sign-in state changes for the life of its container scope. When the user is no longer
 * authorized, or is authorized without a premium subscription, it runs the main workflow again on
 * the UI thread. Initialize attaches the handler and Dispose detaches it, so the two calls must
 * pair. The handler runs on whichever thread raises the event, and it passes all region and
 * workflow work to the UI scheduler. The workflow runs only when the Main region is already
 * registered, so a change that arrives before that region exists does nothing.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Composition;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.Threading;
using Foundation.Sdk.Presentation.ViewModels.Navigation;
using NLog;
using Suite.Client.Account;
using Suite.Client.Presentation.Workflows;
using Suite.Client.Presentation.Workflows.Main;
using Suite.Common.Account;

namespace Suite.Client.Presentation.Services
{
    [SuppressMessage("Microsoft.Usage", "CA1812:InternalClassNeverInstantiated.Global", Justification = "Instantiated via composition.")]
    internal sealed class AuthStateWatcher :
        IContainerScopeService
    {
        /// <summary>
        /// Shared by all instances and used only to trace each state change as it arrives.
        /// </summary>
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        private readonly IUIThreadScheduler _mainThreadScheduler;
        private readonly IWorkflowManager _workflowManager;
        private readonly IAuthStateService _authStateService;
        private readonly IFactory<MainWorkflow> _mainWorkflowFactory;
        private readonly IRegionManager _regionManager;

        public AuthStateWatcher(
            IRegionManager regionManager,
            IWorkflowManager workflowManager,
            IUIThreadScheduler mainThreadScheduler,
            IFactory<MainWorkflow> mainWorkflowFactory,
            IAuthStateService authStateService)
        {
            _regionManager = Check.NotNull(regionManager, nameof(regionManager));
            _workflowManager = Check.NotNull(workflowManager, nameof(workflowManager));
            _mainThreadScheduler = Check.NotNull(mainThreadScheduler, nameof(mainThreadScheduler));
            _mainWorkflowFactory = Check.NotNull(mainWorkflowFactory, nameof(mainWorkflowFactory));
            _authStateService = Check.NotNull(authStateService, nameof(authStateService));
        }


        public void Initialize()
        {
            // Subscribing here, not in the constructor, means no change is handled before the
            // scope calls Initialize.
            _authStateService.AuthStateChanged += HandleAuthStateChanged;
        }


        public void Dispose()
        {
            // Without this detach, the auth service would keep a reference to this watcher and
            // keep calling it after the scope ends.
            _authStateService.AuthStateChanged -= HandleAuthStateChanged;
        }


        private void HandleAuthStateChanged(object sender, ValueEventArgs<AuthStateChangedData> e)
        {
            var authState = e.Value.AuthState;

            Logger.Trace(CultureInfo.InvariantCulture, "{0}: {1}: {2}", nameof(AuthStateWatcher), "AuthStateChanged", authState);

            // Because of the ||, Subscription is read only for authorized states. A logged-out
            // state reruns the workflow, an authorized non-premium state reruns it too, and an
            // authorized premium state does nothing.
            if (!authState.IsAuthorized() || !authState.Subscription.IsPremium)
            {
                _mainThreadScheduler.InvokeAsync(async () =>
                {
                    // The region check runs inside the UI callback, so it sees the region list as
                    // it is when the callback executes, not when the event was raised.
                    if (_regionManager.RegisteredRegions.Contains(PresentationRegions.Main))
                    {
                        // Each trigger creates a new transient MainWorkflow instance rather than
                        // reusing an earlier one.
                        await _workflowManager.RunAsync(_mainWorkflowFactory.CreateTransient())
                            .ConfigureAwait(false);
                    }
                });
            }
        }
    }
}
