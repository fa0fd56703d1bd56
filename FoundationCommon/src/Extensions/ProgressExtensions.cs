using System;
using System.Collections.Generic;
using Foundation.Annotations;

namespace Foundation.Common.Extensions
{
    /// <summary>
    /// Extension methods over progress reporters.
    /// </summary>
    public static class ProgressExtensions
    {
        /// <summary>
        /// Gives a progress that passes on the rounding of each reported value made by
        /// <paramref name="filter"/> (such as <see cref="ProgressFilter.DecimalDouble"/>), and only
        /// when it differs from the last one passed on.
        /// </summary>
        public static IProgress<T> Filter<T>([NotNull] this IProgress<T> progress, [NotNull] Func<T, T> filter)
        {
            Check.NotNull(progress, nameof(progress));
            Check.NotNull(filter, nameof(filter));

            return new FilteredProgress<T>(progress, filter);
        }

        private sealed class FilteredProgress<T> : IProgress<T>
        {
            private readonly IProgress<T> _progress;
            private readonly Func<T, T> _filter;
            private bool _reported;
            private T _last = default!;

            public FilteredProgress(IProgress<T> progress, Func<T, T> filter)
            {
                _progress = progress;
                _filter = filter;
            }

            public void Report(T value)
            {
                var filtered = _filter(value);
                if (_reported && EqualityComparer<T>.Default.Equals(filtered, _last))
                {
                    return;
                }

                _reported = true;
                _last = filtered;
                _progress.Report(filtered);
            }
        }
    }
}
