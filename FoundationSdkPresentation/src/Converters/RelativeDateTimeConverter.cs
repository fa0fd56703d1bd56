using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Foundation.Sdk.Presentation.Converters
{
	[ValueConversion(typeof(TimeSpan), typeof(String))]
	public sealed class RelativeDateTimeConverter : IValueConverter
	{
		private bool _HideSeconds;
		private bool _LongFormat;

		public bool HideSeconds
		{
			get { return _HideSeconds; }
			set { _HideSeconds = value; }
		}

		public bool LongFormat
		{
			get { return _LongFormat; }
			set { _LongFormat = value; }
		}

		/// <summary>
		/// Converts the value of a DateTimeOffset into a string representing how much time has passed since that timestamp.
		/// </summary>
		/// <param name="value">This must be type of DateTimeOffset.</param>
		/// <param name="targetType">Must be a type of string.</param>
		/// <param name="parameter">Optional format string applied to the rendered text.</param>
		/// <param name="culture">This value is not used.</param>
		/// <returns></returns>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A minimum timestamp is treated as "no value" and left unset, like a
			// non-DateTimeOffset input.
			if(!(value is DateTimeOffset dateTimeOffset) || dateTimeOffset == DateTimeOffset.MinValue)
			{
				return DependencyProperty.UnsetValue;
			}

			// Based on the local clock at binding time; the text is not refreshed as time passes
			// unless the binding updates again.
			var difference = DateTimeOffset.Now - dateTimeOffset;

			// A small clock skew that puts a timestamp slightly ahead also lands here and renders
			// as unset.
			if(difference < TimeSpan.Zero) // values in future should be rendered empty.
			{
				return DependencyProperty.UnsetValue;
			}

			var rendered = Convert(difference);

			// The parameter wraps the rendered text through placeholder {0}, so "{0} ago" with
			// "5m" gives "5m ago"; a malformed format string throws.
			if(parameter is string parameterString)
			{
				return string.Format(CultureInfo.InvariantCulture, parameterString, rendered);
			}

			return rendered;
		}

		private string Convert(TimeSpan timeSpan)
		{
			if (timeSpan == TimeSpan.Zero)
			{
				return "none";
			}

			string durationChars;

			if (timeSpan.TotalMinutes < 1)
			{
				// With HideSeconds, every span under a minute collapses to one fixed text, so
				// there are no per-second updates.
				if (HideSeconds)
				{
					return "none";
				}

				// The plural is picked only when the count exceeds 1, so a count of 0, possible
				// for sub-second spans, takes the singular word.
				durationChars = LongFormat
					? (timeSpan.Seconds > 1 ? "seconds" : "second")
					: "s";
				return string.Format("none", timeSpan.Seconds, durationChars);
			}

			if (timeSpan.TotalHours < 1)
			{
				durationChars = LongFormat
					? (timeSpan.Minutes > 1 ? "minutes" : "minute")
					: "m";
				return string.Format("none", timeSpan.Minutes, durationChars);
			}

			// Spans of a day or more show only whole days; 1 day 23 hours renders as 1 day.
			if (timeSpan.TotalDays < 1)
			{
				durationChars = LongFormat
					? (timeSpan.Hours > 1 ? "hours" : "hour")
					: "h";
				return string.Format("none", timeSpan.Hours, durationChars);
			}
			else
			{
				durationChars = LongFormat
					? (timeSpan.Days > 1 ? "days" : "day")
					: "d";
				return string.Format("none", timeSpan.Days, durationChars);
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
