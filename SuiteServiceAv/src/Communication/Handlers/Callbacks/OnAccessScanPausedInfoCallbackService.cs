/*
 * Pushes the on-access scan's paused information to callback clients whenever the setting provider
 * reports a change. The constructor registers a factory that reads PausedInfo at send time.
 * Initialize subscribes to PausedInfoChanged, whose handler only triggers a send, and Dispose
 * unsubscribes before disposing the registration.
 */
using System;
using Calvotor.Abstractions.OnAccessScan;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Rpc.Server;
using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using Suite.Common.Av.Communication.Callbacks;

namespace Suite.Service.Av.Communication.Handlers.Callbacks
{
	internal sealed class OnAccessScanPausedInfoCallbackService : ICallbackService
	{
		private readonly IOnAccessScanSettingProvider _onAccessScanSettingProvider;
		private readonly ICallbackRegistration _callbackRegistration;

		public OnAccessScanPausedInfoCallbackService([NotNull] IOnAccessScanSettingProvider onAccessScanSettingProvider, [NotNull] ICallbackRegistrar callbackRegistrar)
		{
			Check.NotNull(onAccessScanSettingProvider, nameof(onAccessScanSettingProvider));
			Check.NotNull(callbackRegistrar, nameof(callbackRegistrar));
			_onAccessScanSettingProvider = onAccessScanSettingProvider;
			_callbackRegistration = callbackRegistrar.Register<OnAccessScanPausedInfoCallback>(() => new OnAccessScanPausedInfoCallback
			{
				PausedInfo = _onAccessScanSettingProvider.PausedInfo
			});
		}

		public void Initialize()
		{
			_onAccessScanSettingProvider.PausedInfoChanged += OnPausedInfoChanged;
		}

		public void Dispose()
		{
			_onAccessScanSettingProvider.PausedInfoChanged -= OnPausedInfoChanged;
			_callbackRegistration.Dispose();
		}

		/// <summary>
		/// Nothing in the event arguments is used. The callback's content comes entirely from the
		/// factory reading PausedInfo again.
		/// </summary>
		private void OnPausedInfoChanged(object sender, EventArgs e)
		{
			_callbackRegistration.Send();
		}
	}
}
