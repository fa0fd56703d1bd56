// Stand-in for Xceed.Wpf.Toolkit.TimePicker: a control holding a time of day, shown with the
// given format and culture.
using System;
using System.Globalization;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
    public enum DateTimeFormat
    {
        FullDateTime,
        LongDate,
        LongTime,
        ShortDate,
        ShortTime,
        Custom
    }

    public class TimePicker : Control
    {
        public DateTime? Value { get; set; }

        public DateTimeFormat Format { get; set; } = DateTimeFormat.ShortTime;

        public string FormatString { get; set; }

        public CultureInfo CultureInfo { get; set; } = CultureInfo.CurrentCulture;

        /// <summary>
        /// The value as the chosen format shows it; empty when no time is set.
        /// </summary>
        public string Text => Value?.ToString(Format == DateTimeFormat.Custom ? FormatString : "t", CultureInfo) ?? string.Empty;
    }
}
