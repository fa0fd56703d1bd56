using System;

namespace Foundation.Common
{
    /// <summary>
    /// Roundings for <see cref="Extensions.ProgressExtensions.Filter{T}"/>: a filtered progress reports a
    /// value only when its rounding differs from the last one reported.
    /// </summary>
    public static class ProgressFilter
    {
        /// <summary>
        /// Rounds to one decimal place, e.g. a percentage reported in steps of 0.1.
        /// </summary>
        public static readonly Func<double, double> DecimalDouble = value => Math.Round(value, 1);
    }
}
