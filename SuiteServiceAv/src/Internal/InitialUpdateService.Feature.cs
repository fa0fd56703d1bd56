using Foundation.Sdk.Features;
using Suite.Common.Av.Configuration;

namespace Suite.Service.Av.Internal
{
	internal partial class InitialUpdateService
	{
		/// <summary>
		/// The update starts once antivirus becomes enabled, if it was not at initialization.
		/// </summary>
		private void HandleFeatureManagerFeatureChanged(object? sender, FeatureChangedEventArgs e)
		{
			if (e.FeatureKey == AvFeatureKeys.Av && e.IsFeatureEnabled)
			{
				OnInitialUpdate();
			}
		}
	}
}
