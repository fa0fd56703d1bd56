/*
 * Adds the VPN feature's UI pieces to shared extension points: menu button, dashboard card,
 * dashboard state, tray state, debug item and onboarding item factories, plus the VPN home
 * workflow. The container supplies the registers and the VPN implementations through the
 * constructor, which only checks and stores them. Initialize hands each implementation to its
 * register and keeps every returned registration in one bag. Dispose disposes that bag, so
 * Initialize must run first for anything to be released.
 */
using System;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Composition;
using Foundation.Composition.Extensibility;
using Foundation.Composition.Lifetimes;
using Suite.Client.Presentation.ViewModels;
using Suite.Client.Presentation.ViewModels.Menu;
using Suite.Client.Presentation.Workflows.Dashboard;
using Suite.Client.Vpn.Presentation.ViewModels;
using Suite.Client.Vpn.Presentation.Workflows;

namespace Suite.Client.Vpn.Presentation
{
    /// <summary>
    /// Implements IContainerScopeService so the container can drive Initialize, and IDisposable so
    /// registrations are released with the scope.
    /// </summary>
    internal sealed class VpnPresentationPlugin : IContainerScopeService, IDisposable
    {
        /// <summary>
        /// Takes each register paired with the VPN-specific factory or workflow it will receive;
        /// nothing is registered until Initialize runs.
        /// </summary>
        public VpnPresentationPlugin(
            IPluginRegister<IFactory<IMenuButtonViewModel>> menuPlugin,
            IPluginRegister<IFactory<IDashboardCardViewModel>> dashboardCardPlugin,
            IPluginRegister<IFactory<IDashboardStateViewModel>> dashboardStatePlugin,
            IPluginRegister<IFactory<ITrayStateViewModel>> trayStatePlugin,
            IPluginRegister<IFactory<IDebugItemViewModel>> debugItemPlugin,
            IPluginRegister<IFactory<IOnboardingItemViewModel>> onboardingItemPlugin,
            IFactory<IVpnMenuButtonViewModel> menuFactory,
            IFactory<IVpnDashboardCardViewModel> dashboardCardFactory,
            IFactory<IVpnDashboardStateViewModel> dashboardStateFactory,
            IFactory<IVpnTrayStateViewModel> trayStateFactory,
            IFactory<IVpnDebugItemViewModel> debugItemFactory,
            IFactory<IVpnOnboarding1ItemViewModel> onboarding1ItemFactory,
            IPluginRegister<IHomeWorkflow> homeWorkflowPlugin,
            VpnHomeWorkflow homeWorkflow)
        {
            // Every argument is checked before any field is assigned, so a missing dependency is
            // reported by name rather than surfacing later inside Initialize.
            Check.NotNull(menuPlugin, nameof(menuPlugin));
            Check.NotNull(dashboardCardPlugin, nameof(dashboardCardPlugin));
            Check.NotNull(dashboardStatePlugin, nameof(dashboardStatePlugin));
            Check.NotNull(trayStatePlugin, nameof(trayStatePlugin));
            Check.NotNull(debugItemPlugin, nameof(debugItemPlugin));
            Check.NotNull(onboardingItemPlugin, nameof(onboardingItemPlugin));
            Check.NotNull(menuFactory, nameof(menuFactory));
            Check.NotNull(dashboardCardFactory, nameof(dashboardCardFactory));
            Check.NotNull(dashboardStateFactory, nameof(dashboardStateFactory));
            Check.NotNull(trayStateFactory, nameof(trayStateFactory));
            Check.NotNull(debugItemFactory, nameof(debugItemFactory));
            Check.NotNull(onboarding1ItemFactory, nameof(onboarding1ItemFactory));
            Check.NotNull(homeWorkflow, nameof(homeWorkflow));
            Check.NotNull(homeWorkflowPlugin, nameof(homeWorkflowPlugin));

            _menuPlugin = menuPlugin;
            _dashboardCardPlugin = dashboardCardPlugin;
            _dashboardStatePlugin = dashboardStatePlugin;
            _trayStatePlugin = trayStatePlugin;
            _debugItemPlugin = debugItemPlugin;
            _onboardingItemPlugin = onboardingItemPlugin;

            _menuFactory = menuFactory;
            _dashboardCardFactory = dashboardCardFactory;
            _dashboardStateFactory = dashboardStateFactory;
            _trayStateFactory = trayStateFactory;
            _debugItemFactory = debugItemFactory;
            _onboarding1ItemFactory = onboarding1ItemFactory;
            _homeWorkflowPlugin = homeWorkflowPlugin;
            _homeWorkflow = homeWorkflow;
            // The bag starts empty here; it holds only what Initialize adds to it.
            _disposables = new DisposableBag(1);
        }

        /// <summary>
        /// Makes seven registrations, one per stored register; each register receives the matching
        /// VPN implementation, and the handle it returns goes into the bag.
        /// </summary>
        public void Initialize()
        {
            // A factory of the VPN menu button view model is registered where the menu register
            // takes factories of the general menu button view model type.
            _disposables.Add(_menuPlugin.Register(_menuFactory));
            _disposables.Add(_dashboardCardPlugin.Register(_dashboardCardFactory));
            _disposables.Add(_dashboardStatePlugin.Register(_dashboardStateFactory));
            _disposables.Add(_trayStatePlugin.Register(_trayStateFactory));
            _disposables.Add(_debugItemPlugin.Register(_debugItemFactory));
            // The concrete VpnHomeWorkflow instance is registered, not a factory, so every
            // consumer of this register shares that one object.
            _disposables.Add(_homeWorkflowPlugin.Register(_homeWorkflow));
            // Although the onboarding register is declared sixth, its registration happens last
            // here.
            _disposables.Add(_onboardingItemPlugin.Register(_onboarding1ItemFactory));
        }

        /// <summary>
        /// Disposing the bag disposes every handle Initialize added. If Initialize never ran, the
        /// bag is empty and nothing is undone.
        /// </summary>
        public void Dispose()
        {
            _disposables.Dispose();
        }

        /// <summary>
        /// Registers for the shared view model types; they receive the VPN factories held below.
        /// </summary>
        private readonly IPluginRegister<IFactory<IMenuButtonViewModel>>  _menuPlugin;
        private readonly IPluginRegister<IFactory<IDashboardCardViewModel>>  _dashboardCardPlugin;
        private readonly IPluginRegister<IFactory<IDashboardStateViewModel>>  _dashboardStatePlugin;
        private readonly IPluginRegister<IFactory<ITrayStateViewModel>>  _trayStatePlugin;
        private readonly IPluginRegister<IFactory<IDebugItemViewModel>>  _debugItemPlugin;
        private readonly IPluginRegister<IFactory<IOnboardingItemViewModel>> _onboardingItemPlugin;
        /// <summary>
        /// VPN-specific factories, each bound in Initialize to the register for its base view model
        /// type.
        /// </summary>
        private readonly IFactory<IVpnMenuButtonViewModel> _menuFactory;
        private readonly IFactory<IVpnDashboardCardViewModel> _dashboardCardFactory;
        private readonly IFactory<IVpnDashboardStateViewModel> _dashboardStateFactory;
        private readonly IFactory<IVpnTrayStateViewModel> _trayStateFactory;
        private readonly IFactory<IVpnDebugItemViewModel> _debugItemFactory;
        private readonly IFactory<IVpnOnboarding1ItemViewModel> _onboarding1ItemFactory;
        private readonly IPluginRegister<IHomeWorkflow> _homeWorkflowPlugin;
        private readonly VpnHomeWorkflow _homeWorkflow;
        /// <summary>
        /// Holds every registration handle from Initialize and is the only state Dispose touches.
        /// </summary>
        private readonly DisposableBag _disposables;
    }
}
