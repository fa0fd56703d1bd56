/*
 * Maps a day number from 0 to 6, counted from Sunday, to its English day name for one-way
 * bindings; converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Suite.Client.Av.Presentation.Views.Converters
{
    public class DayNumberToNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string day = string.Empty;

            // Unboxing to int throws when the value is null or not a boxed int, and numbers
            // outside 0 to 6 match no case and return the empty string: 3 gives "Wednesday", 7
            // gives "".
            switch ((int)value)
            {
                case 0:
                    day = "Sunday";
                    break;
                case 1:
                    day = "Monday";
                    break;
                case 2:
                    day = "Tuesday";
                    break;
                case 3:
                    day = "Wednesday";
                    break;
                case 4:
                    day = "Thursday";
                    break;
                case 5:
                    day = "Friday";
                    break;
                case 6:
                    day = "Saturday";
                    break;
            }

            return day;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
