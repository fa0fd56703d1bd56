/*
 * Combines the stock AppCenter component with a second component that registers this suite's
 * secret and user-info adapter as singletons.
 */
using System.Collections.Generic;
using Foundation.Composition;
using Foundation.ErrorTracking.AppCenter;

namespace Suite.Diagnostics.AppCenter
{
	public sealed class SuiteAppCenterComponent : AggregatedComponent
	{
		#region Methods

		protected override IEnumerable<ICompositionComponent> EnumerateComponents()
		{
			yield return new AppCenterComponent();
			// This inline component supplies the suite-specific implementations of the two
			// interfaces.
			yield return CompositionComponent.Create(c =>
			{
				c.RegisterSingleton<IAppCenterSecret, SuiteAppCenterSecret>();
				c.RegisterSingleton<IAppCenterUserInfoProvider, AppCenterUserInfoProvider>();
			});
		}

		#endregion
	}
}
