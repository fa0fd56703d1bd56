using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using Foundation.Annotations;

namespace Foundation.Common.Serialization
{
    /// <summary>
    /// The codecs values are stored with: one registered for the type, else the built-in codec of
    /// strings, byte arrays and simple values, else <see cref="DataContractCodec"/> for data
    /// contracts.
    /// </summary>
    public static class BitCodec
    {
        /// <summary>
        /// Holds an IBitCodec&lt;T&gt; keyed by T; GetCodec relies on that pairing when it casts.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, object> Codecs = new ConcurrentDictionary<Type, object>();

        /// <summary>
        /// Replaces any codec registered for <typeparamref name="T"/>.
        /// </summary>
        public static void RegisterCodec<T>(IBitCodec<T> codec)
        {
            Check.NotNull(codec, nameof(codec));

            // Applies to later GetCodec calls; codecs already handed out keep working as before.
            Codecs[typeof(T)] = codec;
        }

        /// <exception cref="NotSupportedException">No codec fits <typeparamref name="T"/>.</exception>
        public static IBitCodec<T> GetCodec<T>()
        {
            // Under a race the factory can run more than once, but one codec is stored and
            // returned to all. A failed creation stores nothing, so each call throws again.
            return (IBitCodec<T>)Codecs.GetOrAdd(typeof(T), _ => CreateDefaultCodec<T>());
        }

        /// <summary>
        /// Decodes stored bytes, as <see cref="IInputBitCodec{T}.Decode"/>.
        /// </summary>
        public static T Encode<T>(this IInputBitCodec<T> codec, byte[] bytes)
        {
            Check.NotNull(codec, nameof(codec));

            return codec.Decode(bytes);
        }

        private static object CreateDefaultCodec<T>()
        {
            var type = typeof(T);
            if (type == typeof(byte[]))
            {
                // The same array both ways, with no copy.
                return new DelegateCodec<byte[]>(v => v, b => b);
            }

            if (type == typeof(string))
            {
                // Null encodes to null.
                return new DelegateCodec<string>(v => v == null ? null : Encoding.UTF8.GetBytes(v), b => Encoding.UTF8.GetString(b));
            }

            if (type == typeof(bool))
            {
                // Machine byte order, little-endian on Windows. Decoding reads only the leading
                // bytes and throws when there are too few; an int takes 4 bytes.
                return new DelegateCodec<bool>(v => BitConverter.GetBytes(v), b => BitConverter.ToBoolean(b, 0));
            }

            if (type == typeof(int))
            {
                return new DelegateCodec<int>(v => BitConverter.GetBytes(v), b => BitConverter.ToInt32(b, 0));
            }

            if (type == typeof(long))
            {
                return new DelegateCodec<long>(v => BitConverter.GetBytes(v), b => BitConverter.ToInt64(b, 0));
            }

            if (type == typeof(double))
            {
                return new DelegateCodec<double>(v => BitConverter.GetBytes(v), b => BitConverter.ToDouble(b, 0));
            }

            if (type == typeof(Guid))
            {
                // Decoding needs exactly 16 bytes.
                return new DelegateCodec<Guid>(v => v.ToByteArray(), b => new Guid(b));
            }

            if (type == typeof(DateTime))
            {
                // ToBinary keeps the Kind; a Local value comes back in the reading machine's time
                // zone.
                return new DelegateCodec<DateTime>(v => BitConverter.GetBytes(v.ToBinary()), b => DateTime.FromBinary(BitConverter.ToInt64(b, 0)));
            }

            // Checked after every built-in type, so a registered codec or a built-in one always
            // wins.
            if (ObjectFormatter.IsDataContract<T>())
            {
                return DataContractCodec.Create<T>();
            }

            throw new NotSupportedException($"No bit codec is registered for '{type}'.");
        }

        private sealed class DelegateCodec<T> : IBitCodec<T>
        {
            private readonly Func<T, byte[]?> _encode;
            private readonly Func<byte[], T> _decode;

            public DelegateCodec(Func<T, byte[]?> encode, Func<byte[], T> decode)
            {
                _encode = encode;
                _decode = decode;
            }

            public byte[]? Encode(T value) => _encode(value);

            public T Decode(byte[] bytes) => _decode(Check.NotNull(bytes, nameof(bytes)));
        }
    }
}
