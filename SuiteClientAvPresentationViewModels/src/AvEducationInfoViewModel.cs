/*
 * Decides whether the main antivirus education prompt is shown, and lets the user dismiss it.
 * IsActive is true only when the on-demand and on-access scan states all line up, no enable or
 * disable command is busy, and the MainEducation consent has not yet been recorded. Command
 * records that consent and raises a change notice for IsActive, so the value is read again.
 * ProvideSubscriptions ties each of the eight inputs that IsActive reads to IsActive.
 */
using System;
using System.Collections.Generic;
using Calvotor.Abstractions.Engine;
using Calvotor.Abstractions.OnAccessScan;
using Calvotor.Abstractions.OnDemandScan;
using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Suite.Client.Av;
using Suite.Client.Av.Presentation;
using Suite.Client.Consent;

namespace Suite.Client.Av.Presentation.ViewModels
{
	internal sealed class AvEducationInfoViewModel : ViewModel, IAvEducationInfoViewModel
	{
		private readonly IOnAccessScanControls _accessScanControls;

		private readonly IAntivirusStatusInfo _antivirusStatusInfo;

		private readonly IOnAccessScanManager _onAccessScanManager;

		private readonly IUserConsentHistorian _userConsentHistorian;

		private readonly IPresentationCommand _presentationCommand;

		public AvEducationInfoViewModel(IOnAccessScanControls accessScanControls, IAntivirusStatusInfo antivirusStatusInfo, IOnAccessScanManager onAccessScanManager,
			IUserConsentHistorian userConsentHistorian)
		{
			Check.NotNull(antivirusStatusInfo, "antivirusStatusInfo");
			Check.NotNull(accessScanControls, "accessScanControls");
			Check.NotNull(onAccessScanManager, "onAccessScanManager");
			Check.NotNull(userConsentHistorian, "userConsentHistorian");
			_antivirusStatusInfo = antivirusStatusInfo;
			_accessScanControls = accessScanControls;
			_onAccessScanManager = onAccessScanManager;
			_userConsentHistorian = userConsentHistorian;
			// The consent is stored before the notice is raised, so when IsActive is read again,
			// HasAcquired can already report the new consent.
			_presentationCommand = new DelegateCommand(delegate ()
			{
				_userConsentHistorian.Acquired(UserConsentIdentities.MainEducation);
				RaisePropertyChanged("IsActive");
			});
		}

		public bool IsActive
		{
			get
			{
				// Every condition must hold. The on-demand scan is inactive and its engine is
				// initialized. On-access scanning is disabled while its setting is enabled, it can
				// be enabled, and its engine is initialized. Neither the enable nor the disable
				// command is busy. For example, an enable command that is still busy makes the
				// prompt inactive.
				if (_antivirusStatusInfo.ScanState == AvOnDemandScanState.Inactive && _antivirusStatusInfo.EngineState == EngineState.Initialized && _onAccessScanManager.ScanState == AvOnAccessScanState.Disabled && _onAccessScanManager.EngineState == OnAccessEngineState.Initialized && _onAccessScanManager.ScanSettingState == AvOnAccessScanSettingState.Enabled && _onAccessScanManager.CanBeEnabled && !_accessScanControls.EnableCommand.IsBusy && !_accessScanControls.DisableCommand.IsBusy)
				{
					return !_userConsentHistorian.HasAcquired(UserConsentIdentities.MainEducation);
				}
				return false;
			}
		}

		public IPresentationCommand Command => _presentationCommand;

		protected override IEnumerable<IDisposable> ProvideSubscriptions()
		{
			// There is one binding for each input that IsActive checks. A new condition added to
			// IsActive needs a matching binding here.
			yield return Bind(() => _antivirusStatusInfo.ScanState, () => IsActive);
			yield return Bind(() => _antivirusStatusInfo.EngineState, () => IsActive);
			yield return Bind(() => _onAccessScanManager.ScanState, () => IsActive);
			yield return Bind(() => _onAccessScanManager.EngineState, () => IsActive);
			yield return Bind(() => _onAccessScanManager.ScanSettingState, () => IsActive);
			yield return Bind(() => _onAccessScanManager.CanBeEnabled, () => IsActive);
			yield return Bind(() => _accessScanControls.EnableCommand.IsBusy, () => IsActive);
			yield return Bind(() => _accessScanControls.DisableCommand.IsBusy, () => IsActive);
		}
	}
}
