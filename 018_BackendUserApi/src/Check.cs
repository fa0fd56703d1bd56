/*
 * Guard helpers that throw ArgumentNullException or ObjectDisposedException when the given value
 * is null, so each check takes one line at the call site.
 */
using System;

namespace Backend.UserApi
{
    internal static class Check
    {
        internal static void NotNull<T>(T value,string parameterName)
        {
            if (value == null)
            {
                throw new ArgumentNullException(parameterName);
            }
        }

        /// <summary>
        /// A null value is taken to mean the owner is disposed, and typeName becomes the
        /// exception's object name.
        /// </summary>
        internal static void NotDisposed<T>(T value,string typeName)
        {
            if (value == null)
            {
                throw new ObjectDisposedException(typeName);
            }
        }
    }
}
