/*
 * Registers a view model tracking definition and returns an IDisposable tied to that registration.
 */
using System;

namespace Foundation.Sdk.Presentation.ViewModels.Tracking
{
	public interface IViewModelTrackingDefinitionRegistrar
	{
		IDisposable Register(ViewModelTrackingDefinition trackingDefinition);
	}
}
