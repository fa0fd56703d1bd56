using System.Security;
using Foundation.Annotations;

namespace Foundation.Common.Extensions
{
    /// <summary>
    /// Extension methods over secure strings.
    /// </summary>
    public static class SecureStringExtensions
    {
        /// <summary>
        /// Creates a read-only copy of the secure string; the original stays as it is.
        /// </summary>
        public static SecureString CopyAsReadOnly([NotNull] this SecureString value)
        {
            Check.NotNull(value, nameof(value));

            var copy = value.Copy();
            copy.MakeReadOnly();
            return copy;
        }

        /// <summary>
        /// Creates a read-only copy of the secure string; the original stays as it is.
        /// </summary>
        public static SecureString ToReadOnly([NotNull] this SecureString value) => value.CopyAsReadOnly();
    }
}
