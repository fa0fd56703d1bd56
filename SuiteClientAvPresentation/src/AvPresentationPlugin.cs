/*
 * Registers this module's menu-button, dashboard, tray, debug and onboarding view-model factories,
 * two onboarding page factories and a home workflow with shared plugin registers. The constructor
 * only checks and stores its twenty dependencies; nothing is registered until Initialize runs.
 * Initialize pairs each item with its register through Register, which records a lazily run
 * registration keyed by the item's runtime type and then forces it, so each concrete type is
 * registered at most once. Dispose disposes every handle actually obtained and empties the record,
 * so a later Initialize would register everything again.
 */
using System;
using System.Collections.Concurrent;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Composition.Extensibility;
using Foundation.Composition.Lifetimes;
using Suite.Client.Av.Presentation.ViewModels;
using Suite.Client.Av.Presentation.Workflows;
using Suite.Client.Presentation.ViewModels;
using Suite.Client.Presentation.ViewModels.Menu;
using Suite.Client.Presentation.Workflows.Dashboard;
using Suite.Client.Presentation.Workflows.Main.Onboarding;

namespace Suite.Client.Av.Presentation
{
    internal sealed class AvPresentationPlugin : IContainerScopeService, IDisposable
    {
        /// <summary>
        /// Registers that receive items; several items share one, such as the three menu-button
        /// factories that all go into _menuPlugin.
        /// </summary>
        private readonly IPluginRegister<IFactory<IMenuButtonViewModel>> _menuPlugin;
        private readonly IPluginRegister<IFactory<IDashboardCardViewModel>> _dashboardCardPlugin;
        private readonly IPluginRegister<IFactory<IDashboardStateViewModel>> _dashboardStatePlugin;
        private readonly IPluginRegister<IFactory<ITrayStateViewModel>> _trayStatePlugin;
        private readonly IPluginRegister<IFactory<IDebugItemViewModel>> _debugItemPlugin;
        private readonly IPluginRegister<IFactory<IOnboardingItemViewModel>> _onboardingItemPlugin;
        /// <summary>
        /// Items handed to the registers above; each is keyed in _registrations by its runtime
        /// type, not by this declared interface type.
        /// </summary>
        private readonly IFactory<IAvDashboardMenuButtonViewModel> _dashboardFactory;
        private readonly IFactory<IAvMenuButtonViewModel> _menuFactory;
        private readonly IFactory<IPerformanceMenuButtonViewModel> _performanceFactory;
        private readonly IFactory<IAvDashboardCardViewModel> _dashboardCardFactory;
        private readonly IFactory<IAvDashboardStateViewModel> _dashboardStateFactory;
        private readonly IFactory<IAvTrayStateViewModel> _trayStateFactory;
        private readonly IFactory<IAvDebugItemViewModel> _debugItemFactory;
        private readonly IFactory<IAvOnboarding1ItemViewModel> _onboarding1ItemFactory;
        private readonly IFactory<IAvOnboarding2ItemViewModel> _onboarding2ItemFactory;
        private readonly IPluginRegister<IOnboardingPageFactory> _onboardingPageFactoryPlugin;
        private readonly IPluginRegister<IHomeWorkflow> _homeWorkflowPlugin;
        private readonly AvHomeWorkflow _homeWorkflow;
        private readonly AvOnboardingPageFactory _onboardingPageFactory;
        private readonly AvOnboardingRealtimePageFactory _onboardingRealtimePageFactory;
        /// <summary>
        /// Maps an item's concrete type to the handle from registering it; the Lazy lets Register
        /// decide ownership of a type before plugin.Register is ever called.
        /// </summary>
        private readonly ConcurrentDictionary<Type, Lazy<IDisposable>> _registrations;

        public AvPresentationPlugin(IPluginRegister<IFactory<IMenuButtonViewModel>> menuPlugin, IPluginRegister<IFactory<IDashboardCardViewModel>> dashboardCardPlugin, IPluginRegister<IFactory<IDashboardStateViewModel>> dashboardStatePlugin, IPluginRegister<IFactory<ITrayStateViewModel>> trayStatePlugin, IPluginRegister<IFactory<IDebugItemViewModel>> debugItemPlugin, IPluginRegister<IFactory<IOnboardingItemViewModel>> onboardingItemPlugin, IFactory<IAvDashboardMenuButtonViewModel> dashboardFactory, IFactory<IAvMenuButtonViewModel> menuFactory, IFactory<IAvDashboardCardViewModel> dashboardCardFactory, IFactory<IPerformanceMenuButtonViewModel> performanceFactory, IFactory<IAvDashboardStateViewModel> dashboardStateFactory, IFactory<IAvTrayStateViewModel> trayStateFactory, IFactory<IAvDebugItemViewModel> debugItemFactory, IFactory<IAvOnboarding1ItemViewModel> onboarding1ItemFactory, IFactory<IAvOnboarding2ItemViewModel> onboarding2ItemFactory, IPluginRegister<IOnboardingPageFactory> onboardingPageFactoryPlugin, IPluginRegister<IHomeWorkflow> homeWorkflowPlugin, AvHomeWorkflow homeWorkflow, AvOnboardingPageFactory onboardingPageFactory, AvOnboardingRealtimePageFactory onboardingRealtimePageFactory)
        {
            // Each of the twenty arguments goes through Check.NotNull before any field is set,
            // which also keeps factory.GetType() in Register from meeting a null.
            Check.NotNull(menuPlugin, nameof(menuPlugin));
            Check.NotNull(dashboardCardPlugin, nameof(dashboardCardPlugin));
            Check.NotNull(dashboardStatePlugin, nameof(dashboardStatePlugin));
            Check.NotNull(trayStatePlugin, nameof(trayStatePlugin));
            Check.NotNull(debugItemPlugin, nameof(debugItemPlugin));
            Check.NotNull(onboardingItemPlugin, nameof(onboardingItemPlugin));
            Check.NotNull(dashboardFactory, nameof(dashboardFactory));
            Check.NotNull(menuFactory, nameof(menuFactory));
            Check.NotNull(performanceFactory, nameof(performanceFactory));
            Check.NotNull(dashboardCardFactory, nameof(dashboardCardFactory));
            Check.NotNull(dashboardStateFactory, nameof(dashboardStateFactory));
            Check.NotNull(onboardingPageFactory, nameof(onboardingPageFactory));
            Check.NotNull(trayStateFactory, nameof(trayStateFactory));
            Check.NotNull(debugItemFactory, nameof(debugItemFactory));
            Check.NotNull(onboarding1ItemFactory, nameof(onboarding1ItemFactory));
            Check.NotNull(onboarding2ItemFactory, nameof(onboarding2ItemFactory));
            Check.NotNull(onboardingPageFactoryPlugin, nameof(onboardingPageFactoryPlugin));
            Check.NotNull(onboardingRealtimePageFactory, nameof(onboardingRealtimePageFactory));
            Check.NotNull(homeWorkflow, nameof(homeWorkflow));
            Check.NotNull(homeWorkflowPlugin, nameof(homeWorkflowPlugin));
            _menuPlugin = menuPlugin;
            _dashboardCardPlugin = dashboardCardPlugin;
            _dashboardStatePlugin = dashboardStatePlugin;
            _trayStatePlugin = trayStatePlugin;
            _debugItemPlugin = debugItemPlugin;
            _onboardingItemPlugin = onboardingItemPlugin;
            _dashboardFactory = dashboardFactory;
            _menuFactory = menuFactory;
            _performanceFactory = performanceFactory;
            _dashboardCardFactory = dashboardCardFactory;
            _dashboardStateFactory = dashboardStateFactory;
            _trayStateFactory = trayStateFactory;
            _debugItemFactory = debugItemFactory;
            _onboarding1ItemFactory = onboarding1ItemFactory;
            _onboarding2ItemFactory = onboarding2ItemFactory;
            _onboardingPageFactory = onboardingPageFactory;
            _onboardingRealtimePageFactory = onboardingRealtimePageFactory;
            _onboardingPageFactoryPlugin = onboardingPageFactoryPlugin;
            _homeWorkflowPlugin = homeWorkflowPlugin;
            _homeWorkflow = homeWorkflow;
            // Starts empty; only Register adds entries and only Dispose removes them.
            _registrations = new ConcurrentDictionary<Type, Lazy<IDisposable>>();
        }

        public void Dispose()
        {
            // Works over a list copy of the values, disposing each handle whose registration
            // actually ran.
            System.Linq.Enumerable.ToList<Lazy<IDisposable>>(_registrations.Values).ForEach(x =>
            {
                // A Lazy whose factory threw, or that was never forced, reports no created value,
                // so only handles really returned by plugin.Register are disposed.
                if (x.IsValueCreated)
                {
                    x.Value.Dispose();
                }
            });
            // Clearing frees every type key, so calling Initialize after Dispose registers all
            // items anew instead of being skipped by TryAdd.
            _registrations.Clear();
        }

        public void Initialize()
        {
            // Each call is independent; a second Initialize without Dispose adds nothing because
            // every runtime type is already a key.
            Register(_homeWorkflowPlugin, _homeWorkflow);
            // These three share _menuPlugin but stay separate entries only if their runtime types
            // differ; if two resolved to the same class, the later one would be skipped without
            // error.
            Register(_menuPlugin, _dashboardFactory);
            Register(_menuPlugin, _menuFactory);
            Register(_menuPlugin, _performanceFactory);
            Register(_dashboardCardPlugin, _dashboardCardFactory);
            Register(_dashboardStatePlugin, _dashboardStateFactory);
            Register(_trayStatePlugin, _trayStateFactory);
            Register(_onboardingPageFactoryPlugin, _onboardingPageFactory);
            Register(_onboardingPageFactoryPlugin, _onboardingRealtimePageFactory);
            Register(_debugItemPlugin, _debugItemFactory);
            Register(_onboardingItemPlugin, _onboarding1ItemFactory);
            Register(_onboardingItemPlugin, _onboarding2ItemFactory);
        }

        /// <summary>
        /// Registers factory with plugin unless an item of the same runtime type is already
        /// recorded, keeping the returned handle for Dispose.
        /// </summary>
        private void Register<TFactory>(IPluginRegister<TFactory> plugin, TFactory factory) where TFactory : class
        {
            // Wrapping the call delays it: if TryAdd loses to an existing key, this Lazy is
            // dropped and plugin.Register is never invoked for it.
            var registration = new Lazy<IDisposable>(() => plugin.Register(factory));
            // The key is the concrete type, so two distinct instances of one class count as one
            // registration, whichever register they target.
            if (_registrations.TryAdd(factory.GetType(), registration))
            {
                // Forcing Value performs the registration now; with Lazy's default thread-safe
                // mode it runs at most once. If it throws, the entry stays in the dictionary with
                // no created value.
                _ = registration.Value;
            }
        }
    }
}
