/*
 * Compares a bound value with the binding's ConverterParameter and returns Equality on a match,
 * Else otherwise. ConvertBack turns a value equal to Equality back into the parameter, converted
 * to the target type.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Foundation.Sdk.Presentation.Converters
{
	[ValueConversion(typeof(object), typeof(object))]
	public class EqualsToObjectConverter : IValueConverter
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

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Reference equality settles both-null and same-instance cases before any type
			// conversion is tried.
			if(value == parameter)
			{
				return Equality;
			}

			if(value == null || parameter == null)
			{
				return Else;
			}

			// The parameter is converted to the value's runtime type before comparing, so an int
			// value 3 and a string parameter "3" become 3 and 3 and the match succeeds.
			var parameterValue = (parameter.GetType() == value.GetType()) ? parameter : System.Convert.ChangeType(parameter, value.GetType(), culture);

			if(!value.Equals(parameterValue))
			{
				return Else;
			}
	
			return Equality;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if(value == null || parameter == null)
			{
				return DependencyProperty.UnsetValue;
			}

			var parameterValue = (parameter.GetType() == targetType) ? parameter : System.Convert.ChangeType(parameter, targetType, culture);

			if(value == Equality)
			{
				return parameterValue;
			}

			if(Equals(value, Equality))
			{
				return parameterValue;
			}

			return DependencyProperty.UnsetValue;
		}
	}
}
