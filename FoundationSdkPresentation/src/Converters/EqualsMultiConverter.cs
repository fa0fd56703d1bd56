/*
 * Returns Equality when every bound value equals every other under object.Equals, and Else
 * otherwise. For values 1, 1 and 2 the pair (1, 2) fails, so Else is returned; an empty array
 * yields Equality.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Foundation.Sdk.Presentation.Converters
{
	public class EqualsMultiConverter : IMultiValueConverter
	{
		private object _Equality;
		private object _Else;

		/// <summary>
		/// The target value.
		/// </summary>
		public object Equality
		{
			get { return _Equality; }
			set { _Equality = value; }
		}

		/// <summary>
		/// What to return if it doesn't match.
		/// </summary>
		public object Else
		{
			get { return _Else; }
			set { _Else = value; }
		}

		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			return values.All(x => values.All(y => Equals(x, y))) ? Equality : Else;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
