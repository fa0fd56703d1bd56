using System;

namespace Foundation.Common.Reflection
{
    /// <summary>
    /// Frequently compared types, looked up once.
    /// </summary>
    public static class TypeCache
    {
        /// <summary>
        /// <c>typeof(object)</c>.
        /// </summary>
        public static readonly Type Object = typeof(object);

        /// <summary>
        /// <c>typeof(byte[])</c>.
        /// </summary>
        public static readonly Type ByteArray = typeof(byte[]);
    }
}
