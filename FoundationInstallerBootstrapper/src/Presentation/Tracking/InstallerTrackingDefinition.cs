/*
 * Registers view-model tracking definitions with the tracking registrar for the life of its
 * container scope. Initialize turns each definition from EnumerateDefinitions into a registration
 * handle and keeps it; Dispose disposes every kept handle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Installer.Bootstrapper.Presentation.Dialogs;
using Foundation.Sdk.Presentation.ViewModels.Tracking;
using Foundation.Sdk.Presentation.ViewModels.Tracking.Fluent;

namespace Foundation.Installer.Bootstrapper.Presentation.Tracking
{
    internal sealed class InstallerTrackingDefinition : IContainerScopeService, IDisposable
    {
        private readonly IViewModelTrackingDefinitionRegistrar _registrar;
        private readonly List<IDisposable> _registrations;

#region Creation

        public InstallerTrackingDefinition(IViewModelTrackingDefinitionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            _registrar = registrar;
            _registrations = new List<IDisposable>();
        }

#endregion // Creation

#region IContainerScopeService

        public void Initialize()
        {
            // Select is lazy, but AddRange enumerates it immediately, so every Register call
            // happens inside Initialize.
            _registrations.AddRange(EnumerateDefinitions().Select(definition => _registrar.Register(definition)));
        }

        public void Dispose()
        {
            // Disposes each handle returned by Register; the list itself is not cleared.
            _registrations.ForEach(disposable => disposable.Dispose());
        }

        private static IEnumerable<ViewModelTrackingDefinition> EnumerateDefinitions()
        {
            // For any custom dialog view model, records its placement and, when its default or
            // cancel command runs, an action and notes taken from that command's parameters, the
            // notes being produced by passing the dialog content to NotesFunc.
            yield return TrackingDefinition.For<ICustomDialogViewModel>()
                .Placement(vm => vm.Placement)
                .WhenExecuted(vm => vm.DefaultCommand, builder => builder
                    .Action(vm => vm.DefaultCommandParameters.Action)
                    .Notes(vm => vm.DefaultCommandParameters.NotesFunc.Invoke(vm.Content)))
                .WhenExecuted(vm => vm.CancelCommand, builder => builder
                    .Action(vm => vm.CancelCommandParameters.Action)
                    .Notes(vm => vm.CancelCommandParameters.NotesFunc.Invoke(vm.Content)))
                .Build();
        }

#endregion // IContainerScopeService
    }
}
