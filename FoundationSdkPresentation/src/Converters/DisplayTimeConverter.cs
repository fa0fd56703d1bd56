/*
 * Turns a TimeSpan into a short display string of at most two units, either for WPF bindings
 * through the IValueConverter members or directly through the static Convert. The instance Convert
 * filters out non-TimeSpan and infinite values, then passes the ShowSecondsInHour and Format
 * properties on to the static method. That method first picks a label for each unit in the chosen
 * format. It then picks which units to print from the span's size: seconds under a minute, minutes
 * (and optionally seconds) under an hour, hours and minutes under a day, and days and hours above
 * that.
 */
namespace Foundation.Sdk.Presentation.Converters
{
  using System;
  using System.Globalization;
  using System.Threading;
  using System.Windows;
  using System.Windows.Data;


  [ValueConversion(typeof(TimeSpan), typeof(string))]
  public sealed class DisplayTimeConverter : IValueConverter
  {
    /// <summary>
    /// False by default, so spans under an hour show only their minutes.
    /// </summary>
    private bool m_ShowSecondsInHour;
    private TimeConverterFormat m_DisplayTimeFormat;


    public DisplayTimeConverter()
    {
      // Short is the default label set, which gives output such as "02 h 05 min".
      this.m_DisplayTimeFormat = TimeConverterFormat.Short;
    }


    public bool ShowSecondsInHour
    {
      get { return this.m_ShowSecondsInHour; }
      set { this.m_ShowSecondsInHour = value; }
    }


    public TimeConverterFormat Format
    {
      get { return this.m_DisplayTimeFormat; }
      set { this.m_DisplayTimeFormat = value; }
    }


    public static string Convert(TimeSpan time, bool showSecondsInHour, TimeConverterFormat format)
    {
      string secondPart;
      string minutePart;
      string hourPart;
      string dayPart;
      string daysPart;

      // Any negative span returns early as a minus sign followed by zero seconds, whatever its
      // size; for example, the Short format gives "-00 s".
      if (time < TimeSpan.Zero) {
        switch (format) {
          case TimeConverterFormat.Full:
            daysPart = ("secs");
            break;

          case TimeConverterFormat.Middle:
            daysPart = ("mid.secs");
            break;

          case TimeConverterFormat.Short:
            daysPart = ("s");
            break;

          default:
            // Only Full, Middle and Short are handled; any other format value throws here and in
            // each switch below.
            throw new NotImplementedException();
        }

        secondPart = daysPart;

        return string.Format("-{0:00} {1}", -TimeSpan.Zero.Seconds, secondPart);
      }

      // daysPart is scratch space for each switch and is copied into the matching unit label right
      // after it. In Full format the singular comes from the component, not the total: 61 seconds
      // has Seconds 1 and so gets "sec".
      switch (format) {
        case TimeConverterFormat.Full:
          daysPart = time.Seconds == 1 ? ("sec") : ("secs");

          break;

        case TimeConverterFormat.Middle:
          daysPart = ("mid.sec");

          break;

        case TimeConverterFormat.Short:
          daysPart = ("s");

          break;

        default:
          throw new NotImplementedException();
      }

      secondPart = daysPart;

      switch (format) {
        case TimeConverterFormat.Full:
          daysPart = time.Minutes == 1 ? ("min") : ("mins");

          break;

        case TimeConverterFormat.Middle:
          daysPart = ("mid.min");
          break;

        case TimeConverterFormat.Short:
          daysPart = ("min");

          break;

        default:
          throw new NotImplementedException();
      }

      minutePart = daysPart;

      switch (format) {
        case TimeConverterFormat.Full:
          daysPart = time.Hours == 1 ? ("hr") : ("hrs");

          break;

        case TimeConverterFormat.Middle:
          daysPart = time.Hours == 1 ? ("hr") : ("hrs");

          break;

        case TimeConverterFormat.Short:
          daysPart = ("h");

          break;

        default:
          throw new NotImplementedException();
      }

      hourPart = daysPart;

      switch (format) {
        case TimeConverterFormat.Full:
          daysPart = time.Days == 1 ? ("day") : ("days");

          break;

        case TimeConverterFormat.Middle:
          daysPart = time.Days == 1 ? ("mid.day") : ("mid.days");

          break;

        case TimeConverterFormat.Short:
          daysPart = ("d");

          break;

        default:
          throw new NotImplementedException();
      }

      dayPart = daysPart;

      if (time.TotalMinutes < 1) {
        //
        // 15s
        //
        return string.Format("{0:00} {1}", time.Seconds, secondPart);
      }

      if (time.TotalHours < 1) {
        //
        // 2m 15s
        // 2m
        //
        if (!showSecondsInHour) {
          return string.Format("{0:00} {1}", time.Minutes, minutePart);
        }

        return string.Format("{0:00} {1} {2:00} {3}", time.Minutes, minutePart, time.Seconds, secondPart);
      }

      // The seconds are dropped under a day, so 2 h 5 min 30 s gives "02 h 05 min" in Short
      // format. From one day up, days and hours print without zero padding, as in "3 d 4 h".
      if (time.TotalDays < 1) {
        //
        // 3h 2m
        //
        return string.Format("{0:00} {1} {2:00} {3}", time.Hours, hourPart, time.Minutes, minutePart);
      }

      //
      // 3d 4h
      //
      return string.Format("{0} {1} {2} {3}", time.Days, dayPart, time.Hours, hourPart);
    }


    #region IValueConverter Members

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (!(value is TimeSpan)) {
        return DependencyProperty.UnsetValue;
      }

      var time = (TimeSpan)value;

      // Timeout.InfiniteTimeSpan (-1 ms) is excluded. Like a non-TimeSpan value, it yields
      // UnsetValue, so the binding falls back to its FallbackValue or to the target's default.
      if (time == Timeout.InfiniteTimeSpan) {
        return DependencyProperty.UnsetValue;
      }

      return Convert(time, this.ShowSecondsInHour, this.Format);
    }


    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
    #endregion
  }
}
