using System;
using System.IO;
using System.Security.Cryptography;
using Foundation.Annotations;

namespace Foundation.Common.Security
{
    /// <summary>
    /// Protects data kept on this machine (settings, caches, credentials in transit between the
    /// product's processes) with the system's data protection, bound to the machine, so that any
    /// process of the product on it can expose what another protected.
    /// </summary>
    public static class ObjectProtector
    {
        private static readonly byte[] Entropy = System.Text.Encoding.UTF8.GetBytes(typeof(ObjectProtector).FullName);

        public static byte[] ProtectBytes(byte[] bytes)
        {
            Check.NotNull(bytes, nameof(bytes));

            return ProtectedData.Protect(bytes, Entropy, DataProtectionScope.LocalMachine);
        }

        /// <summary>
        /// Gives the plain bytes; disposing the result clears them.
        /// </summary>
        /// <exception cref="CryptographicException">The data was not protected on this machine.</exception>
        public static IDisposable ExposeBytes(byte[] protectedBytes, out byte[] bytes)
        {
            Check.NotNull(protectedBytes, nameof(protectedBytes));

            var exposed = ProtectedData.Unprotect(protectedBytes, Entropy, DataProtectionScope.LocalMachine);
            bytes = exposed;
            return new Clearing(exposed);
        }

        /// <summary>
        /// The text of base64 data protected from its UTF-8 bytes.
        /// </summary>
        public static string ExposeString(string protectedValue)
        {
            Check.NotNull(protectedValue, nameof(protectedValue));

            using (ExposeBytes(Convert.FromBase64String(protectedValue), out var bytes))
            {
                return System.Text.Encoding.UTF8.GetString(bytes);
            }
        }

        /// <summary>
        /// A stream whose written bytes reach <paramref name="stream"/> protected when it is
        /// disposed; <paramref name="stream"/> stays open.
        /// </summary>
        public static Stream CreateProtectingStream(Stream stream)
        {
            Check.NotNull(stream, nameof(stream));

            return new ProtectingStream(stream);
        }

        /// <summary>
        /// A stream of the plain bytes of what <paramref name="stream"/> holds from its position on.
        /// </summary>
        /// <exception cref="CryptographicException">The data was not protected on this machine.</exception>
        public static Stream CreateExposingStream(Stream stream)
        {
            Check.NotNull(stream, nameof(stream));

            using var buffer = new MemoryStream();
            stream.CopyTo(buffer);
            var exposed = ProtectedData.Unprotect(buffer.ToArray(), Entropy, DataProtectionScope.LocalMachine);
            return new MemoryStream(exposed, false);
        }

        /// <summary>
        /// Key bytes derived from a password and a salt (PBKDF2).
        /// </summary>
        public static DeriveBytes CreateDeriveBytes(string password, byte[] salt, int iterations)
        {
            Check.NotNull(password, nameof(password));
            Check.NotNull(salt, nameof(salt));

            return new Rfc2898DeriveBytes(password, salt, iterations);
        }

        private sealed class Clearing : IDisposable
        {
            private readonly byte[] _bytes;

            public Clearing(byte[] bytes)
            {
                _bytes = bytes;
            }

            public void Dispose()
            {
                Array.Clear(_bytes, 0, _bytes.Length);
            }
        }

        private sealed class ProtectingStream : MemoryStream
        {
            private readonly Stream _target;
            private bool _flushed;

            public ProtectingStream(Stream target)
            {
                _target = target;
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing && !_flushed)
                {
                    _flushed = true;
                    var protectedBytes = ProtectBytes(ToArray());
                    _target.Write(protectedBytes, 0, protectedBytes.Length);
                    _target.Flush();
                }

                base.Dispose(disposing);
            }
        }
    }
}
