/*
 * Settings switch for the scheduled full scan. IsToggled reads and writes
 * periodicScanSettings.IsFullScanScheduled directly and keeps no state of its own. The schedule
 * picker is exposed as its child content.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation;
using Foundation.Sdk.Presentation.Composition;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Tracking;
using Suite.Client.Av;
using Suite.Client.Presentation;
using Suite.Client.Presentation.ViewModels;

#endregion

namespace Suite.Client.Av.Presentation.ViewModels
{
	[Order (2)]
	[NonComposable]
	internal sealed class ScheduleScanSettingsToggleViewModel : ViewModel, ISettingsToggleViewModel
	{
		#region Construction

		public ScheduleScanSettingsToggleViewModel (IPeriodicScanSettings periodicScanSettings,
													IScheduleScanSettingsContentViewModel content)
		{
			Check.NotNull (periodicScanSettings, nameof (periodicScanSettings));
			this.periodicScanSettings = periodicScanSettings;
			this.content = content;
		}

		#endregion

		#region Properties

		public TrackingKey ActionKey => "av.settings.full_scan_schedule";

		public string Feature => Features.PeriodicAntivirusScan;

		public string Caption => VSTR.av_periodicScan_txt;

		/// <summary>
		/// Returns null rather than an empty string, so consumers must handle a missing
		/// description.
		/// </summary>
		public string Description => null;

		public bool IsToggled
		{
			get { return periodicScanSettings.IsFullScanScheduled; }
			set { periodicScanSettings.IsFullScanScheduled = value; }
		}

		[Child]
		public IViewModel Content => content;

		protected override IEnumerable<IDisposable> ProvideSubscriptions ()
		{
			// Ties IsToggled's change notification to the setting, so the switch also updates when
			// the setting changes somewhere else, not only through this setter.
			yield return Bind (
				() => periodicScanSettings.IsFullScanScheduled,
				() => IsToggled);
		}

		#endregion

		#region Fields

		private readonly IPeriodicScanSettings periodicScanSettings;
		private readonly IViewModel content;

		#endregion
	}
}
