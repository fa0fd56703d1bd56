/*
 * Registers the composite as the singleton IErrorTracker implementation.
 */
using Foundation.Composition;
using Foundation.ErrorTracking;

namespace Suite.Diagnostics.ErrorTracker
{
	public class CompositeErrorTrackerComponent : ICompositionComponent
	{
		#region Interface ICompositionComponent

		public void Register(
			ICompositionRegistrar registrar)
		{
			registrar.RegisterSingleton<IErrorTracker, CompositeErrorTracker>();
		}

		#endregion
	}
}
