/*
 * A one-way binding converter that turns a QuirksInfo into two lines of text. The first line is
 * formatted from the Labels resource with the client flag and the second with the service flag.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Suite.Client.Debugging;

namespace Suite.Client.Presentation.Views.Converters
{
	[ValueConversion(typeof(QuirksInfo), typeof(string))]
	public class QuirksInfoToExtendedStringConverter :
		IValueConverter
	{
		public object Convert (object value, Type targetType,
			object parameter, CultureInfo culture)
		{
			var quirksInfo = value as QuirksInfo;
			if (quirksInfo == null) {
				// For null or any other type, UnsetValue lets the binding use its FallbackValue or
				// the property default instead of showing text.
				return DependencyProperty.UnsetValue;
			}
			// Each flag's boolean value is passed as argument 0 of its format string, and the
			// lines are joined with Environment.NewLine.
			return string.Join (Environment.NewLine, new[] {
				string.Format (Labels.Quirks_Info_IsClientQuirksEnabled, quirksInfo.IsClientQuirksEnabled),
				string.Format (Labels.Quirks_Info_IsServiceQuirksEnabled, quirksInfo.IsServiceQuirksEnabled),
			});
		}

		public object ConvertBack (object value, Type targetType,
			object parameter, CultureInfo culture)
		{
			// Only one-way bindings can use this converter.
			throw new NotSupportedException ();
		}
	}
}
