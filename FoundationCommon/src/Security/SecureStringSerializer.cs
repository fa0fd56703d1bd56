using System;
using System.Runtime.InteropServices;
using System.Security;
using Foundation.Annotations;

namespace Foundation.Common.Security
{
    /// <summary>
    /// Turns a <see cref="SecureString"/> into UTF-16 bytes and back; disposing the serializer
    /// clears the bytes it produced.
    /// </summary>
    public sealed class SecureStringSerializer : IDisposable
    {
        private readonly SecureString _value;
        private byte[]? _bytes;

        public SecureStringSerializer(SecureString value)
        {
            _value = Check.NotNull(value, nameof(value));
        }

        public byte[] Serialize()
        {
            if (_bytes != null)
            {
                // Zeroes the array returned by the previous call, so callers must be done with it
                // first.
                Array.Clear(_bytes, 0, _bytes.Length);
            }

            // Two bytes per UTF-16 char, in memory order; Deserialize reads the low byte first.
            var bytes = new byte[_value.Length * 2];
            var pointer = Marshal.SecureStringToGlobalAllocUnicode(_value);
            try
            {
                Marshal.Copy(pointer, bytes, 0, bytes.Length);
            }
            finally
            {
                // Frees and zeroes the unmanaged copy even when copying fails.
                Marshal.ZeroFreeGlobalAllocUnicode(pointer);
            }

            _bytes = bytes;
            return bytes;
        }

        /// <summary>
        /// A read-only secure string of the UTF-16 bytes.
        /// </summary>
        public static SecureString Deserialize(byte[] bytes)
        {
            Check.NotNull(bytes, nameof(bytes));

            var result = new SecureString();
            // A trailing odd byte is ignored; empty input gives an empty string.
            for (var i = 0; i + 1 < bytes.Length; i += 2)
            {
                result.AppendChar((char)(bytes[i] | (bytes[i + 1] << 8)));
            }

            result.MakeReadOnly();
            return result;
        }

        public void Dispose()
        {
            if (_bytes != null)
            {
                Array.Clear(_bytes, 0, _bytes.Length);
                _bytes = null;
            }
        }
    }
}
