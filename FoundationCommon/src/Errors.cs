using System;
using System.Globalization;

namespace Foundation.Common
{
    /// <summary>
    /// Creates the exceptions thrown for types that cannot be stored or inspected.
    /// </summary>
    internal static class Errors
    {
        /// <summary>
        /// A type that cannot be stored in a data container.
        /// </summary>
        public static NotSupportedException TypeNotSupported(Type type) =>
            new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "The type '{0}' is not supported.", type));

        /// <summary>
        /// A value whose type cannot be inspected.
        /// </summary>
        public static NotSupportedException ValueTypeNotSupported(Type type) =>
            new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "Values of type '{0}' are not supported.", type));

        /// <summary>
        /// An array whose element type cannot be inspected.
        /// </summary>
        public static NotSupportedException ArrayTypeNotSupported(Type elementType) =>
            new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "Arrays of '{0}' are not supported.", elementType));
    }
}
