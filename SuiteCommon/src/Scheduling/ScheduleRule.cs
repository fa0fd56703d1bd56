using System;
using System.Globalization;
using System.Text;
using System.Threading;
using Foundation.Annotations;

namespace Suite.Common.Scheduling
{
    /// <summary>
    /// Defines the rule for scheduling. The entity is immutable.
    /// </summary>
    [Serializable]
    public sealed record ScheduleRule
    {
        /// <summary>Represents the value that represents the never ending rule.</summary>
        public static readonly ScheduleRule Never;
        /// <summary>
        /// A rule is immutable: these fields are set only in the constructor or through init
        /// accessors.
        /// </summary>
        private readonly DateTimeOffset m_effectiveDateTime;
        /// <summary>
        /// Zero means the rule runs once, a positive value means it repeats, and Never holds the
        /// infinite value.
        /// </summary>
        private readonly TimeSpan m_recurrenceInterval;
        private readonly string m_name;

        /// <summary>
        /// Leaves the interval at zero, so every rule starts out as a one-time rule until an
        /// interval is given.
        /// </summary>
        private ScheduleRule(DateTimeOffset effectiveDateTime)
        {
            m_name = string.Empty;
            m_effectiveDateTime = effectiveDateTime;
        }

        /// <summary>
        /// Gets the effective time.
        /// </summary>
        public DateTimeOffset EffectiveDateTime => m_effectiveDateTime;

        /// <summary>
        /// Gets the recurrence interval.
        /// </summary>
        public TimeSpan RecurrenceInterval
        {
             get => m_recurrenceInterval;
             init => m_recurrenceInterval = value;
        }

        /// <summary>
        /// Gets the diagnostic name of the rule.
        /// </summary>
        public string Name
        {
            get => m_name;
            init => m_name = value;
        }

        /// <summary>
        /// Creates a non-recurring rule which will be activated at the specified target time.
        /// </summary>
        /// <param name="targetTime">Diagnostic date and time at which to activate the condition.</param>
        /// <param name="name">Diagnostic name.</param>
        /// <returns>A newly created scheduled rule.</returns>
        public static ScheduleRule Once(DateTimeOffset targetTime, string name = "") => new ScheduleRule(targetTime) { Name = name };

        /// <summary>
        /// Creates a recurring rule activated at given date and time.
        /// </summary>
        /// <param name="startTime">The date/time at which the rule will be effective starting.</param>
        /// <param name="period">The period of recurrence, i.e. interval.</param>
        /// <param name="name">Diagnostic name.</param>
        /// <returns>A newly created scheduled rule.</returns>
        public static ScheduleRule Recurrent(DateTimeOffset startTime, TimeSpan period, string name = "")
        {
            // A zero or negative period would make the rule look non-recurring and would break the
            // modulo in the next-time calculation.
            Check.Condition(() => period > TimeSpan.Zero, Ksqb2U3tl4wwhm2Ww77.RuTEsWvJPcMy6jLO3I4("un\u001d\u001fXL"), Ksqb2U3tl4wwhm2Ww77.RuTEsWvJPcMy6jLO3I4("Kw:}$!H"));
            return new ScheduleRule(startTime) { RecurrenceInterval = period, Name = name };
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            var stringBuilder = new StringBuilder();
            if (!string.IsNullOrEmpty(Name))
            {
                stringBuilder.Append(Ksqb2U3tl4wwhm2Ww77.RuTEsWvJPcMy6jLO3I4("ms;ACP\u001eTd]Y\\YNU") + Name + Ksqb2U3tl4wwhm2Ww77.RuTEsWvJPcMy6jLO3I4("\u001d"));
            }

            // Never is checked first, because its infinite interval would otherwise fail the
            // recurrent test and print as a one-time rule.
            if (this == Never)
            {
                stringBuilder.Append(Ksqb2U3tl4wwhm2Ww77.RuTEsWvJPcMy6jLO3I4("^>qm31nR"));
            }
            else if (this.IsRecurrent())
            {
                stringBuilder.Append(string.Format(CultureInfo.InvariantCulture, Ksqb2U3tl4wwhm2Ww77.RuTEsWvJPcMy6jLO3I4("v\n}\\\t##c"), EffectiveDateTime, RecurrenceInterval));
            }
            else
            {
                stringBuilder.Append(string.Format(CultureInfo.InvariantCulture, Ksqb2U3tl4wwhm2Ww77.RuTEsWvJPcMy6jLO3I4("\u001a<qa,)&\u001fa"), EffectiveDateTime));
            }

            return stringBuilder.ToString();
        }

        static ScheduleRule()
        {
            // Timeout.InfiniteTimeSpan is minus one millisecond, so IsRecurrent is false for Never
            // and its next time is always DateTimeOffset.MaxValue.
            Never = new ScheduleRule(DateTimeOffset.MaxValue) { RecurrenceInterval = Timeout.InfiniteTimeSpan };
        }
    }

    /// <summary>
    /// Extension methods that provides utility methods around generic schedule calculations.
    /// </summary>
    public static class ScheduleRuleExtensions
    {
        /// <summary>
        /// Gets the next allowed execution time based upon the rule.
        /// </summary>
        /// <param name="rule">The rule.</param>
        /// <param name="currentCalendarTime">The current calendar time.</param>
        /// <returns>The next allowed execution time.</returns>
        public static DateTimeOffset GetNextExecutionTime(this ScheduleRule rule, DateTimeOffset currentCalendarTime)
        {
            Check.NotNull(rule, nameof(rule));
            if (!rule.IsRecurrent())
            {
                return rule.EffectiveDateTime;
            }

            // Before the start time, the first run is the start itself.
            if (currentCalendarTime < rule.EffectiveDateTime)
            {
                return rule.EffectiveDateTime;
            }

            // For example, with a start at 10:00, an interval of 30 minutes and a current time of
            // 10:45, the elapsed time is 45 minutes and the remainder is 15, so the next run is at
            // 11:00.
            var elapsedFromStart = currentCalendarTime - rule.EffectiveDateTime;
            var intervalTicks = rule.RecurrenceInterval.Ticks;
            // When the current time falls exactly on a run, the remainder is zero and a whole
            // interval is added, so the result is always later than the current time.
            var ticksToNextExecution = intervalTicks - (elapsedFromStart.Ticks % intervalTicks);
            return currentCalendarTime + TimeSpan.FromTicks(ticksToNextExecution);
        }

        /// <summary>
        /// Checks if this rule is recurrent.
        /// </summary>
        /// <param name="rule">The rule.</param>
        /// <returns>Value indicating whether the rule is recurrent.</returns>
        public static bool IsRecurrent(this ScheduleRule rule)
        {
            Check.NotNull(rule, nameof(rule));
            // Negative intervals, such as the one Never uses, count as not recurring.
            return rule.RecurrenceInterval > TimeSpan.Zero;
        }
    }
}
