/*
 * A try-pattern lookup of a tracking definition by view model contract type; the bool result
 * reports whether one was found.
 */
using System;

namespace Foundation.Sdk.Presentation.ViewModels.Tracking.Internal
{
	internal interface IViewModelTrackingDefinitionCatalog
	{
		bool TryGetViewModelTrackingDefinition(Type viewModelContractType, out ViewModelTrackingDefinition trackingDefinition);
	}
}
