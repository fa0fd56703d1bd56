using System;
using System.Security.Cryptography;
using System.Text;
using Foundation.Annotations;

namespace Foundation.Common.Security
{
    /// <summary>
    /// Derives fixed-length names from secret or personal strings (keyed HMAC-SHA256), so the
    /// string itself is never stored; the same key and string always give the same name.
    /// </summary>
    public sealed class DeriveSecureString
    {
        private readonly byte[] _key;
        private readonly int _length;

        /// <param name="key">The secret the names depend on.</param>
        /// <param name="length">Bytes of hash kept, at most 32; the name has twice as many hex digits.</param>
        public DeriveSecureString(byte[] key, int length)
        {
            _key = (byte[])Check.NotNull(key, nameof(key)).Clone();
            _length = Math.Min(Math.Max(length, 1), 32);
        }

        public string DeriveString(string value)
        {
            Check.NotNull(value, nameof(value));

            using var hmac = new HMACSHA256(_key);
            var hash = hmac.ComputeHash(Encoding.UTF8.GetBytes(value));
            var builder = new StringBuilder(_length * 2);
            for (var i = 0; i < _length; i++)
            {
                builder.Append(hash[i].ToString("x2", System.Globalization.CultureInfo.InvariantCulture));
            }

            return builder.ToString();
        }
    }
}
