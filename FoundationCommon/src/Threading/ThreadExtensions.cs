using System;
using System.Globalization;
using System.Threading;
using Foundation.Annotations;

namespace Foundation.Common.Threading
{
    public static class ThreadExtensions
    {
        /// <summary>
        /// Sets the thread's culture and UI culture until the returned scope is disposed, which
        /// puts back the ones it had.
        /// </summary>
        public static IDisposable SetThreadCulture(this Thread thread, CultureInfo culture)
        {
            Check.NotNull(thread, nameof(thread));
            Check.NotNull(culture, nameof(culture));

            return new CultureScope(thread, culture);
        }

        private sealed class CultureScope : IDisposable
        {
            private readonly Thread _thread;
            private readonly CultureInfo _culture;
            private readonly CultureInfo _uiCulture;

            /// <summary>
            /// The previous cultures are saved before any change, so Dispose can restore them.
            /// </summary>
            public CultureScope(Thread thread, CultureInfo culture)
            {
                _thread = thread;
                _culture = thread.CurrentCulture;
                _uiCulture = thread.CurrentUICulture;
                thread.CurrentCulture = culture;
                // The UI culture is set to the same culture as the formatting culture.
                thread.CurrentUICulture = culture;
            }

            /// <summary>
            /// Nested scopes must be disposed in reverse order, else an outer culture is restored
            /// too early.
            /// </summary>
            public void Dispose()
            {
                _thread.CurrentCulture = _culture;
                _thread.CurrentUICulture = _uiCulture;
            }
        }
    }
}
