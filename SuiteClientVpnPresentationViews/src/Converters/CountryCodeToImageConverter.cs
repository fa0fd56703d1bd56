/*
 * Maps a country code to a flag resource whose key is the code's first two letters in lower case
 * followed by "24". An empty or null value instead yields "Shield" when the parameter is boolean
 * true, or "PublicIpAddress" otherwise.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Suite.Client.Vpn.Presentation.Views.Converters {
	
	public class CountryCodeToImageConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			var data = value?.ToString();

			if (data == null || string.IsNullOrEmpty(data) || data == "") {
				var challenge = (parameter is bool) && (bool)parameter;
				return Application.Current.Resources[challenge ? "Shield" : "PublicIpAddress"] ?? DependencyProperty.UnsetValue;
			}

			if (data.Length > 1) {
				// For example, "US" or "USA" gives the key "us24". A missing resource or a
				// one-letter code gives UnsetValue.
				var key = data.Substring(0, 2).ToLower(CultureInfo.InvariantCulture) + "24";
				return Application.Current.Resources[key] ?? DependencyProperty.UnsetValue;
			}

			return DependencyProperty.UnsetValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotSupportedException();
		}
		
	}
}
