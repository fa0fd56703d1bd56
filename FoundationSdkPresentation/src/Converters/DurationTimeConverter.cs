using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Foundation.Sdk.Presentation.Converters
{
	/// <summary>
	/// Picks a single unit from the size of the span: whole seconds under a minute, minutes under
	/// an hour, hours under a day, days beyond that.
	/// </summary>
	[ValueConversion(typeof(TimeSpan), typeof(String))]
	public sealed class DurationTimeConverter : IValueConverter
	{
		public static String Convert(TimeSpan? timeSpan)
		{
			if(!timeSpan.HasValue)
			{
				return "none";
			}

			if (timeSpan == TimeSpan.Zero)
			{
				return "none";
			}

			// Each branch reads only the component of its own unit, so 90 minutes falls in the
			// hour branch and shows 1 hour, not 1.5.
			if(timeSpan.Value.TotalMinutes < 1)
			{
				return string.Format("none", timeSpan.Value.Seconds);
			}

			if(timeSpan.Value.TotalHours < 1)
			{
				return string.Format("none", timeSpan.Value.Minutes);
			}

			if(timeSpan.Value.TotalDays < 1)
			{
				return string.Format("none", timeSpan.Value.Hours);
			}

			return string.Format("none", timeSpan.Value.Days);
		}

		/// <summary>
		/// Converts the value of a TimeSpan into a string representing its duration.
		/// </summary>
		/// <param name="value">This must be type of TimeSpan.</param>
		/// <param name="targetType">Must be a type of string.</param>
		/// <param name="parameter">This value is not used.</param>
		/// <param name="culture">This value is not used.</param>
		/// <returns></returns>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if(!(value is TimeSpan inputSpan))
			{
				return DependencyProperty.UnsetValue;
			}

			// Negative spans are left unset instead of formatted, so the static Convert only ever
			// sees zero or positive values from bindings.
			if (inputSpan < TimeSpan.Zero)
			{
				return DependencyProperty.UnsetValue;
			}

			return Convert(inputSpan);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
