/*
 * Pushes the progress of the current scan, and the threats it has quarantined, to callback clients
 * over two independent registrations. Each registration has its own factory and its own change
 * event, so a progress update does not resend the threat list, and a threat update does not resend
 * progress. Both are registered with CallbackRegistrationOptions.RetainLast, unlike the other
 * callback services here. Initialize subscribes to both events; Dispose unsubscribes them and then
 * disposes both registrations.
 */
using System;
using System.Linq;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Rpc.Server;
using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using Suite.Common.Av.Communication.Callbacks;

namespace Suite.Service.Av.Communication.Handlers.Callbacks
{
	internal sealed class CurrentScanInfoCallbackService : ICallbackService
	{
		private readonly ICurrentScanInfoService _currentScanInfoService;
		private readonly ICallbackRegistration _scanInfoRegistration;
		private readonly ICallbackRegistration _scanThreatsRegistration;

		public CurrentScanInfoCallbackService([NotNull] ICurrentScanInfoService currentScanInfoService, [NotNull] ICallbackRegistrar callbackRegistrar)
		{
			_currentScanInfoService = Check.NotNull(currentScanInfoService, nameof(currentScanInfoService));
			Check.NotNull(callbackRegistrar, nameof(callbackRegistrar));
			_scanInfoRegistration = callbackRegistrar.Register<CurrentScanInfoCallback>(() =>
			{
				// Reading CurrentScanInfo once into a local makes every field of the callback come
				// from the same object. The factory assumes the property is not null, since a null
				// value would throw on the first field access.
				var current = _currentScanInfoService.CurrentScanInfo;
				return new CurrentScanInfoCallback
				{
					Id = current.Id,
					Reason = current.Reason,
					Progress = current.Progress,
					FilesScannedCount = current.FilesScannedCount,
					ThreatsFound = current.ThreatsFound,
					LastScannedFile = current.LastScannedFile,
					OneOfScanningFile = current.OneOfScanningFile,
					StartedAt = current.StartedAt,
					ElapsedTime = current.ElapsedTime,
					EstimatedTime = current.EstimatedTime
				};
			}, CallbackRegistrationOptions.RetainLast);
			_scanThreatsRegistration = callbackRegistrar.Register<CurrentScanThreatsCallback>(() =>
			{
				// ToArray copies QuarantinedThreats, so the callback holds a fixed list rather
				// than a live view of the service's collection.
				var current = _currentScanInfoService.CurrentScanThreats;
				return new CurrentScanThreatsCallback
				{
					Id = current.Id,
					QuarantinedThreats = current.QuarantinedThreats.ToArray()
				};
			}, CallbackRegistrationOptions.RetainLast);
		}

		public void Initialize()
		{
			_currentScanInfoService.CurrentScanInfoChanged += OnCurrentScanInfoChanged;
			_currentScanInfoService.CurrentScanThreatsChanged += OnCurrentScanThreatsChanged;
		}

		public void Dispose()
		{
			_currentScanInfoService.CurrentScanInfoChanged -= OnCurrentScanInfoChanged;
			_currentScanInfoService.CurrentScanThreatsChanged -= OnCurrentScanThreatsChanged;
			_scanInfoRegistration.Dispose();
			_scanThreatsRegistration.Dispose();
		}

		private void OnCurrentScanInfoChanged(object sender, EventArgs e)
		{
			_scanInfoRegistration.Send();
		}

		private void OnCurrentScanThreatsChanged(object sender, EventArgs e)
		{
			_scanThreatsRegistration.Send();
		}
	}
}
