/*
 * Builds the VPN view models' usage-tracking definitions and registers them with the injected
 * registrar when Initialize runs. The registration handles it gets back are kept in a list, and
 * Dispose disposes them. Initialize must therefore run before Dispose for anything to be released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Sdk.Presentation.ViewModels.Tracking;
using Foundation.Sdk.Presentation.ViewModels.Tracking.Fluent;
using Suite.Client.Presentation;
using Suite.Client.Vpn.Presentation.ViewModels;

namespace Suite.Client.Vpn.Presentation
{
    internal sealed class VpnPresentationTrackingDefinitions : IContainerScopeService
    {
        private readonly IViewModelTrackingDefinitionRegistrar registrar;
        /// <summary>
        /// Holds one handle per definition that Initialize registered, in the order the definitions
        /// were yielded.
        /// </summary>
        private readonly List<IDisposable> registeredTrackingDefinitions;

        public VpnPresentationTrackingDefinitions(IViewModelTrackingDefinitionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            this.registrar = registrar;
            registeredTrackingDefinitions = new List<IDisposable>();
        }

        public void Initialize()
        {
            // Select is lazy, but AddRange enumerates it at once, so the iterator runs here and
            // every definition is registered during this call.
            registeredTrackingDefinitions.AddRange(GetTrackingDefinitions().Select(e => registrar.Register(e)));
        }

        public void Dispose()
        {
            // Disposes each stored handle in registration order.
            registeredTrackingDefinitions.ForEach(disposable => disposable.Dispose());
        }

        /// <summary>
        /// An iterator method, so a fresh set of definitions is built each time the result is
        /// enumerated.
        /// </summary>
        private static IEnumerable<ViewModelTrackingDefinition> GetTrackingDefinitions()
        {
            // Placement comes from the main presentation region, and each execution of Command
            // records the toggle-connect action.
            yield return TrackingDefinition
                .For<IVpnMenuButtonViewModel>()
                .PlacementFromRegion(PresentationRegions.Main)
                .WhenExecuted(vm => vm.Command, builder => builder
                    .Action(TrackingKeys.ToggleConnect))
                .Build();

            yield return TrackingDefinition
                .For<IVpnDashboardCardViewModel>()
                .PlacementFromParent()
                .WhenExecuted(vm => vm.OpenDetailsCommand, builder => builder
                    .Action(TrackingKeys.OpenDetailsFromDashboardCard))
                .WhenPropertySet(vm => vm.IsNetworkProtectionEnabled, builder => builder
                    .Action(value => value ? TrackingKeys.ConnectionChangedFromCard : TrackingKeys.DisconnectionChangedFromCard))
                .Build();

            yield return TrackingDefinition
                .For<IVpnDetailsViewModel>()
                .Placement(TrackingKeys.VpnDetails)
                .WhenPropertySet(vm => vm.IsEnabled, builder => builder
                    .Action(value => value ? TrackingKeys.ConnectionChangedFromDetails : TrackingKeys.DisconnectionChangedFromDetails))
                .Build();

            yield return TrackingDefinition
                .For<IShutdownDialogViewModel>()
                .Placement(TrackingKeys.ShutdownDialog)
                .WhenExecuted(vm => vm.ShutdownCommand, builder => builder
                    .Action(TrackingKeys.ShutdownFromDialog))
                .WhenExecuted(vm => vm.CancelCommand, builder => builder
                    .Action(TrackingKeys.CancelShutdownFromDialog))
                .Build();

            // This definition declares only a placement, with no executed-command or property-set
            // actions.
            yield return TrackingDefinition
                .For<IVpnLocationsViewModel>()
                .Placement(TrackingKeys.VpnLocationsSelection)
                .Build();

            yield return TrackingDefinition
                .For<IVpnLocationItemViewModel>()
                .PlacementFromParent()
                .WhenExecuted(vm => vm.ConnectCommand, builder => builder
                    .Action(TrackingKeys.ChangeLocationConnectionFromList)
                    .Notes(vm => vm.Code))
                .Build();
        }
    }
}
