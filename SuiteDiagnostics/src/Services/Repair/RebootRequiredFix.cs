/*
 * Offers a fix that clears a pending reboot marker. CanFix mirrors the reboot-required service's
 * flag and is recomputed at Initialize and on each change event from that service. When CanFix is
 * set, Fix sets the service flag to false and returns true. Fix never reports that a reboot is
 * needed.
 */
namespace Suite.Diagnostics.Services.Repair
{
	using System;
	using Foundation.Annotations;
	using Foundation.Common;
	using Foundation.Composition;

	internal sealed class RebootRequiredFix : NotifyPropertyChanged, IRebootRequiredFix, IInitializable, IDisposable
	{
		private readonly IRebootRequiredService rebootRequiredService;
		private bool canFix;

		public RebootRequiredFix(IRebootRequiredService rebootRequiredService)
		{
			Check.NotNull(rebootRequiredService, nameof(rebootRequiredService));

			this.rebootRequiredService = rebootRequiredService;
		}

		public bool CanFix
		{
			get => canFix;
			private set => SetProperty(ref canFix, value);
		}

		public void Initialize()
		{
			rebootRequiredService.RebootRequiredChanged += OnRebootRequiredChanged;
			CalculateAggregateValue();
		}

		public void Dispose()
		{
			rebootRequiredService.RebootRequiredChanged -= OnRebootRequiredChanged;
		}

		public bool Fix(out bool rebootRequired)
		{
			rebootRequired = false;
			if(CanFix)
			{
				// CanFix is not reset here; it follows only when the service raises its change
				// event.
				rebootRequiredService.RebootRequired = false;
				return true;
			}

			return false;
		}

		private void OnRebootRequiredChanged(object sender, EventArgs e)
		{
			CalculateAggregateValue();
		}

		private void CalculateAggregateValue()
		{
			CanFix = rebootRequiredService.RebootRequired;
		}
	}
}
