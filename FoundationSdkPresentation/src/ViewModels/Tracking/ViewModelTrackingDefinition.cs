using System;
using System.Collections.Generic;
using Foundation.Annotations;

namespace Foundation.Sdk.Presentation.ViewModels.Tracking
{
    /// <summary>
    /// A definition used to track view-model features such as command invocations.
    /// </summary>
    public sealed class ViewModelTrackingDefinition
    {
        private readonly Type viewModelContractType;
        private readonly PlacementSource placementSource;
        /// <summary>
        /// Commands, property sets and property-changed notifications are kept in separate
        /// collections. Each may be empty but never null.
        /// </summary>
        private readonly IReadOnlyCollection<PropertyTrackingDefinition> commandTrackingDefinitions;
        private readonly IReadOnlyCollection<PropertyTrackingDefinition> propertySetTrackingDefinitions;
        private readonly IReadOnlyCollection<PropertyTrackingDefinition> propertyChangedTrackingDefinitions;

        /// <summary>
        /// Only this assembly creates definitions. Every argument is checked here, so a built
        /// definition never holds a null collection or a non-interface contract type.
        /// </summary>
        internal ViewModelTrackingDefinition(
            Type viewModelContractType,
            PlacementSource placementSource,
            IReadOnlyCollection<PropertyTrackingDefinition> commandTrackingDefinitions,
            IReadOnlyCollection<PropertyTrackingDefinition> propertySetTrackingDefinitions,
            IReadOnlyCollection<PropertyTrackingDefinition> propertyChangedTrackingDefinitions)
        {
            Check.NotNull(viewModelContractType, nameof(viewModelContractType));
            // The contract must be an interface deriving from IViewModel. A concrete view-model
            // class is rejected even if it implements IViewModel.
            Check.Condition(() => typeof(IViewModel).IsAssignableFrom(viewModelContractType) && viewModelContractType.IsInterface, "viewModelContractType", "The view-model contract type must be an interface implementing IViewModel.");
            Check.NotNull(placementSource, nameof(placementSource));
            Check.NotNull(commandTrackingDefinitions, nameof(commandTrackingDefinitions));
            Check.NotNull(propertySetTrackingDefinitions, nameof(propertySetTrackingDefinitions));
            Check.NotNull(propertyChangedTrackingDefinitions, nameof(propertyChangedTrackingDefinitions));

            // The collections are stored as passed in, without copying. Changes the caller makes
            // to them later show through these properties.
            this.viewModelContractType = viewModelContractType;
            this.placementSource = placementSource;
            this.commandTrackingDefinitions = commandTrackingDefinitions;
            this.propertySetTrackingDefinitions = propertySetTrackingDefinitions;
            this.propertyChangedTrackingDefinitions = propertyChangedTrackingDefinitions;
        }

        /// <summary>
        /// The view-model contract for which this tracking definition applies.
        /// </summary>
        public Type ViewModelContractType => viewModelContractType;

        /// <summary>
        /// The placement source for this view model.
        /// </summary>
        public PlacementSource PlacementSource => placementSource;

        /// <summary>
        /// The list of commands that can be tracked for this view-model.
        /// </summary>
        public IReadOnlyCollection<PropertyTrackingDefinition> CommandTrackingDefinitions => commandTrackingDefinitions;

        /// <summary>
        /// The list of properties that can be tracked after changed for this view-model.
        /// </summary>
        public IReadOnlyCollection<PropertyTrackingDefinition> PropertySetTrackingDefinitions => propertySetTrackingDefinitions;

        /// <summary>
        /// The list of properties that can be tracked after notification of change for this view-model.
        /// </summary>
        public IReadOnlyCollection<PropertyTrackingDefinition> PropertyChangedTrackingDefinitions => propertyChangedTrackingDefinitions;
    }
}
