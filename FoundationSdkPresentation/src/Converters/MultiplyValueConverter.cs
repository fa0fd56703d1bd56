/*
 * Scales a numeric binding value by a factor given as the converter parameter, which must be a
 * boxed double for the cast to succeed. Int and long results are converted back to their own type;
 * any other value type gives UnsetValue.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Foundation.Sdk.Presentation.Converters
{
	[ValueConversion(typeof(object), typeof(object))]
	public class MultiplyValueConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return MultiplyValue(value, (double)parameter);
		}

		/// <summary>
		/// The reverse direction multiplies by the reciprocal of the factor, so a round trip
		/// restores the source value.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return MultiplyValue(value, 1.0 / (double)parameter);
		}

		private static object MultiplyValue(object value, Double multiplier)
		{
			switch (value)
			{
				case Int32 intValue:
					// Convert.ToInt32 rounds halves to the nearest even number, so 5 times 0.5
					// gives 2, not 3.
					return System.Convert.ToInt32(intValue * multiplier);

				case Int64 longValue:
					return System.Convert.ToInt64(longValue * multiplier);

				case Double doubleValue:
					return doubleValue * multiplier;
			}

			return DependencyProperty.UnsetValue;
		}
	}
}
