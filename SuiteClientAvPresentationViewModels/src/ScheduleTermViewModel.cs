/*
 * Immutable record of one selectable scheduling choice. It holds a title, a tracking key, a
 * recommended flag, and either a recurring ScheduleRule or a duration, depending on which
 * constructor is used.
 */
#region Using Directives

using System;
using Foundation.Annotations;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.Composition;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Tracking;
using Suite.Client.Av;
using Suite.Client.Presentation;
using Suite.Client.Presentation.ViewModels;
using Suite.Common.Scheduling;

#endregion

namespace Suite.Client.Av.Presentation.ViewModels
{
	[NonComposable]
	internal sealed class ScheduleTermViewModel : ViewModel, IScheduleTermViewModel
	{
		#region Construction

		/// <summary>
		/// Rule form, used for the every-day and weekday options. The title must not be empty and
		/// the key must not be null, but the rule is stored unchecked.
		/// </summary>
		public ScheduleTermViewModel (string title, TrackingKey key, ScheduleRule rule, bool isRecommended = false)
		{
			Check.NotEmpty (title, nameof (title));
			Check.NotNull (key, nameof (key));

			this.title = title;
			this.key = key;
			this.rule = rule;
			this.isRecommended = isRecommended;
		}

		/// <summary>
		/// A term measured from now, such as "in 3 days", rather than a recurring rule.
		/// </summary>
		public ScheduleTermViewModel (string title, TrackingKey key, TimeSpan duration, bool preSelect = false)
		{
			Check.NotEmpty (title, nameof (title));
			Check.NotNull (key, nameof (key));

			this.title = title;
			this.key = key;
			this.duration = duration;
			// preSelect goes into the same field as isRecommended, so a duration term created with
			// preSelect reports IsRecommended as true.
			this.isRecommended = preSelect;
		}

		#endregion

		#region Properties

		public string Title => title;

		public TrackingKey Key => key;

		/// <summary>
		/// Set only by the duration form; a rule-based term keeps TimeSpan.Zero.
		/// </summary>
		public TimeSpan Duration => duration;

		/// <summary>
		/// Left unset by the duration form. Code that builds schedules from Rule, as the content
		/// view model does, relies on getting rule-based terms.
		/// </summary>
		public ScheduleRule Rule => rule;

		public bool IsRecommended => isRecommended;

		#endregion

		#region Fields

		private readonly string title;
		private readonly TrackingKey key;
		private readonly TimeSpan duration;
		private readonly ScheduleRule rule;
		private readonly bool isRecommended;

		#endregion
	}
}
