using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Foundation.Sdk.Presentation.Converters
{
	[ValueConversion(typeof(bool[]), typeof(object))]
	public class MultiBooleanToAnyConverter : IMultiValueConverter
	{
		/// <summary>
		/// True output configuration.
		/// </summary>
		private object _True;

		/// <summary>
		/// False output configuration.
		/// </summary>
		private object _False;

		private MultiBooleanConverterCondition _Condition;

		public object True
		{
			get { return _True; }
			set { _True = value; }
		}

		public object False
		{
			get { return _False; }
			set { _False = value; }
		}

		public MultiBooleanConverterCondition Condition
		{
			get { return _Condition; }
			set { _Condition = value; }
		}

		/// <summary>
		/// Inputs must be booleans or unset; unset counts as false, and any other type throws at
		/// the cast.
		/// </summary>
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			bool condition;

			switch (Condition)
			{
				case MultiBooleanConverterCondition.All:
					// With no inputs All gives true and Any gives false, so an empty binding set
					// picks True under All.
					condition = values.All(value => value != DependencyProperty.UnsetValue && (bool)value);
					break;

				case MultiBooleanConverterCondition.Any:
					condition = values.Any(value => value != DependencyProperty.UnsetValue && (bool)value);
					break;

				// Reached only for a Condition cast from an integer outside the enum.
				default:
					throw new ArgumentException("none");
			}

			return condition ? True : False;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Default value 0 is All, so a converter declared without a Condition requires every input
		/// to be true.
		/// </summary>
		public enum MultiBooleanConverterCondition
		{
			/// <summary>
			/// All of the values must be true to proceed with the conversion.
			/// </summary>
			All = 0,

			/// <summary>
			/// Any of the values must be true to proceed with the conversion.
			/// </summary>
			Any = 1
		}
	}
}
