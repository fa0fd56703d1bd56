/*
 * Starts an engine update when the container scope initializes, but only if the Av feature is
 * enabled at that moment. It also keeps a FeatureChanged subscription from Initialize until
 * Dispose.
 */
using System;
using System.Threading.Tasks;
using Calvotor.Abstractions.Update;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Composition;
using Foundation.Sdk.Features;
using Suite.Common.Av.Configuration;

namespace Suite.Service.Av.Internal
{
	internal partial class InitialUpdateService : IContainerScopeService, IDisposable
	{
		/// <summary>
		/// A single static Reason with a first-time trigger is shared by every update this class
		/// requests.
		/// </summary>
		private static readonly Reason Reason = new Reason("AvServiceInitialUpdate", Reason.ReasonTrigger.FirstTime);

		private readonly IEngineUpdaterControls _engineUpdaterControls;
		private readonly IFeatureManager _featureManager;

		public InitialUpdateService(IEngineUpdaterControls engineUpdaterControls, IFeatureManager featureManager)
		{
			Check.NotNull(engineUpdaterControls, nameof(engineUpdaterControls));
			Check.NotNull(featureManager, nameof(featureManager));

			_engineUpdaterControls = engineUpdaterControls;
			_featureManager = featureManager;
		}

		public void Initialize()
		{
			// Subscribing before the check means a feature change made after initialization still
			// reaches the handler.
			_featureManager.FeatureChanged += HandleFeatureManagerFeatureChanged;

			if (_featureManager.IsFeatureEnabled(AvFeatureKeys.Av))
			{
				OnInitialUpdate();
			}
		}

		public void Dispose()
		{
			_featureManager.FeatureChanged -= HandleFeatureManagerFeatureChanged;
		}

		private void OnInitialUpdate()
		{
			// Initialize returns without waiting for the update, because the task from Task.Run is
			// neither awaited nor stored.
			Task.Run(() => _engineUpdaterControls.UpdateAsync(Reason));
		}
	}
}
