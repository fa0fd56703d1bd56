/*
 * Condenses a QuirksInfo into a single label: Quirks_Info_Some when either the client or the
 * service flag is on, and Quirks_Info_No only when both are off.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Suite.Client.Debugging;

namespace Suite.Client.Presentation.Views.Converters
{
	[ValueConversion(typeof(QuirksInfo), typeof(string))]
	public class QuirksInfoToStringConverter :
		IValueConverter
	{
		public object Convert (object value, Type targetType,
			object parameter, CultureInfo culture)
		{
			var quirksInfo = value as QuirksInfo;
			// For input that is not a QuirksInfo, UnsetValue lets the binding fall back rather
			// than show the No label.
			if (quirksInfo == null) {
				return DependencyProperty.UnsetValue;
			}
			if (quirksInfo.IsClientQuirksEnabled || quirksInfo.IsServiceQuirksEnabled) {
				return Labels.Quirks_Info_Some;
			}
			return Labels.Quirks_Info_No;
		}

		public object ConvertBack (object value, Type targetType,
			object parameter, CultureInfo culture)
		{
			// The conversion cannot be undone, so this converter is limited to one-way bindings.
			throw new NotSupportedException ();
		}
	}
}
