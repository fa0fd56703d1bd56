/*
 * Chooses between two configured objects, Empty and Filled, by testing whether a bound value
 * counts as empty, and only reads the value, so ConvertBack is unsupported. IsEmpty tests types in
 * a fixed order and ends in false, so a type it does not recognise is shown as Filled.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Security;
using System.Windows;
using System.Windows.Data;
using Foundation.Common.Extensions;

namespace Foundation.Sdk.Presentation.Converters
{
	[ValueConversion(typeof(object), typeof(object))]
	public class EmptyToAnyConverter : IValueConverter
	{
		private object _Empty;
		private object _Filled;

		/// <summary>
		/// The value is empty (whether string or collection).
		/// </summary>
		public object Empty
		{
			get { return _Empty; }
			set { _Empty = value; }
		}

		/// <summary>
		/// The value is filled (whether string or collection).
		/// </summary>
		public object Filled
		{
			get { return _Filled; }
			set { _Filled = value; }
		}

		/// <summary>
		/// Empty means null, an empty string, a zero or minimum TimeSpan, a minimum DateTime or
		/// DateTimeOffset, a zero-length SecureString, an enumerable that IsNullOrEmpty reports as
		/// empty, a zero int or long, or false.
		/// </summary>
		private static bool IsEmpty(object value)
		{
			if(value == null)
			{
				return true;
			}

			// String is tested before the IEnumerable branch, which a string would also match.
			if(value is string)
			{
				var stringValue = (string)value;

				return String.IsNullOrEmpty(stringValue);
			}

			if(value is TimeSpan)
			{
				var timeSpanValue = (TimeSpan)value;

				return (timeSpanValue == TimeSpan.MinValue || timeSpanValue == TimeSpan.Zero);
			}

			if(value is DateTime)
			{
				var dateTimeValue = (DateTime)value;

				return dateTimeValue == DateTime.MinValue;
			}

			if(value is DateTimeOffset)
			{
				var dateTimeOffsetValue = (DateTimeOffset)value;

				return dateTimeOffsetValue == DateTimeOffset.MinValue;
			}

			if(value is SecureString)
			{
				var secureStringValue = (SecureString)value;

				return secureStringValue.Length == 0;
			}

			var collectionValue = value as IEnumerable;

			if(collectionValue != null)
			{
				return collectionValue.IsNullOrEmpty();
			}

			// Only int and long are checked for zero, so a double 0.0 reaches the final return and
			// counts as filled.
			if(value is int)
			{
				var intValue = (int)value;

				return intValue == 0;
			}

			if(value is long)
			{
				var longValue = (long)value;

				return longValue == 0;
			}

			if(value is bool)
			{
				var boolValue = (bool)value;

				return boolValue == false;
			}

			return false;
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return !IsEmpty(value) ? Filled : Empty;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
