/*
 * Lets the user choose when the scheduled full scan runs, as a day option (every day or one
 * weekday) plus a time of day, and keeps this in step with periodicScanSettings.FullScanSchedule
 * in both directions. Each option holds a ScheduleRule whose date fixes the day within the current
 * Sunday-based week. Picking an option or a time rebuilds the schedule from that date plus the
 * time. Initialization and changes to the stored schedule go through LoadSchedule, which turns the
 * schedule back into an option and a time.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Foundation.Annotations;
using Foundation.Common.Time;
using Foundation.Rpc.Client;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels;

using Suite.Client.Av;
using Suite.Common.Av;
using Suite.Common.Scheduling;

#endregion

namespace Suite.Client.Av.Presentation.ViewModels
{
	internal sealed class ScheduleScanSettingsContentViewModel : ViewModel, IScheduleScanSettingsContentViewModel
	{
		#region Construction

		public ScheduleScanSettingsContentViewModel (IPeriodicScanSettings periodicScanSettings, ICalendarTimeService calendarTimeService)
		{
			Check.NotNull (periodicScanSettings, nameof (periodicScanSettings));
			Check.NotNull (calendarTimeService, nameof(calendarTimeService));

			this.periodicScanSettings = periodicScanSettings;
			this.calendarTimeService = calendarTimeService;

			// Builds eight options, Every Day first and then Sunday through Saturday, before
			// anything reads the schedule. LoadSchedule and its fallback to options.First() depend
			// on this list not being empty.
			options = WeekDays ().ToList ();
			selectedOption = options.First ();
		}

		#endregion

		#region Properties

		[Child]
		public IEnumerable<IScheduleTermViewModel> Options => options;

		public IScheduleTermViewModel SelectedOption
		{
			get { return selectedOption; }
			set
			{
				if (SetProperty (ref selectedOption, value))
				{
					RaisePropertySet (value);
					UpdateSchedule ();
				}
			}
		}

		public TimeSpan SelectedTime
		{
			get { return selectedTime; }
			set
			{
				if (SetProperty (ref selectedTime, value))
				{
					RaisePropertySet (value);
					UpdateSchedule ();
				}
			}
		}

		protected override IEnumerable<IDisposable> ProvideSubscriptions ()
		{
			yield return Bind (
				() => periodicScanSettings.FullScanSchedule,
				LoadSchedule);
		}

		private void LoadSchedule ()
		{
			var schedule = periodicScanSettings.FullScanSchedule;

			// Sets the backing fields through SetProperty instead of the public setters. Loading
			// still raises change notifications but never calls UpdateSchedule, so nothing is
			// written back.
			SetProperty (ref selectedTime, schedule.EffectiveDateTime.TimeOfDay, nameof (SelectedTime));
			// A daily schedule matches Every Day whatever its date. A weekly schedule matches the
			// weekday option with the same day of week. Any other interval, such as three days,
			// falls back to Every Day.
			SetProperty (ref selectedOption, options.FirstOrDefault (option =>
				option.Rule.RecurrenceInterval == schedule.RecurrenceInterval &&
				(schedule.RecurrenceInterval == TimeSpan.FromDays (1) ||
				(schedule.RecurrenceInterval == TimeSpan.FromDays (7) &&
				 option.Rule.EffectiveDateTime.DayOfWeek == schedule.EffectiveDateTime.DayOfWeek))) ?? options.First (), nameof (SelectedOption));
		}

		protected override void OnInitialize () =>
			LoadSchedule ();

		private void UpdateSchedule ()
		{
			// For example, the Monday option dated Monday 00:00 with 14:30 selected gives Monday
			// 14:30, repeating every 7 days.
			periodicScanSettings.FullScanSchedule =
				ScheduleRule.Recurrent (selectedOption.Rule.EffectiveDateTime +
									selectedTime,
									selectedOption.Rule.RecurrenceInterval, name: "");
		}

		#endregion

		#region Private helpers

		private IEnumerable<IScheduleTermViewModel> WeekDays ()
		{
			yield return new ScheduleTermViewModel ("Every Day", "everyday",
				ScheduleRule.Recurrent (DateForDayOfWeek (DayOfWeek.Sunday), TimeSpan.FromDays (1), name: ""), isRecommended:true);

			foreach (DayOfWeek item in Enum.GetValues (typeof (DayOfWeek)))
				yield return ViewModelForDayOfWeek (item);
		}

		private DateTimeOffset DateForDayOfWeek (DayOfWeek day)
		{
			var today = calendarTimeService.GetCurrent().Date;
			// Gives the offset within a Sunday-based week. On a Wednesday (3), Monday (1) gives -2
			// and Saturday (6) gives +3, so the date can be in the past or the future.
			var daysToSubstract = (-1 * (int)today.DayOfWeek) + (int)day;
			return today.AddDays (daysToSubstract);
		}

		private ScheduleTermViewModel ViewModelForDayOfWeek (DayOfWeek day)
		{
			var caption = string.Format (CultureInfo.InvariantCulture, VSTR.av_periodicScan_everyday_descipt, day);
			var key = day.ToString().ToLowerInvariant();
			var rule = ScheduleRule.Recurrent (DateForDayOfWeek (day), TimeSpan.FromDays (7), name: "");
			return new ScheduleTermViewModel (caption, key, rule);
		}

		#endregion

		#region Fields

		private readonly IPeriodicScanSettings periodicScanSettings;
		private readonly ICalendarTimeService calendarTimeService;

		private readonly List<IScheduleTermViewModel> options;
		private IScheduleTermViewModel selectedOption;
		private TimeSpan selectedTime;

		#endregion
	}
}
