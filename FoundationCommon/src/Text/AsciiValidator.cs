using Foundation.Annotations;

namespace Foundation.Common.Text
{
    /// <summary>
    /// Checks text for printable ASCII.
    /// </summary>
    public static class AsciiValidator
    {
        /// <summary>
        /// Gets whether every character of <paramref name="value"/> is printable ASCII (space to '~').
        /// </summary>
        public static bool IsStringAsciiPrintable([NotNull] string value)
        {
            Check.NotNull(value, nameof(value));

            foreach (var c in value)
            {
                if (c < ' ' || c > '~')
                    return false;
            }

            return true;
        }
    }
}
