using System.IO;
using System.Runtime.Serialization;
using System.Xml;

namespace Foundation.Common.Serialization
{
    /// <summary>
    /// Codecs that store values as binary XML through the data contract serializer.
    /// </summary>
    public static class DataContractCodec
    {
        /// <summary>
        /// Each call builds a new codec with its own serializer for T, so callers should keep the
        /// codec rather than create one per value.
        /// </summary>
        public static IBitCodec<T> Create<T>()
        {
            return new Codec<T>();
        }

        private sealed class Codec<T> : IBitCodec<T>
        {
            private readonly DataContractSerializer _serializer = new DataContractSerializer(typeof(T));

            public byte[]? Encode(T value)
            {
                // A null value yields null, the "nothing to store" result that IOutputBitCodec
                // allows.
                if (value == null)
                {
                    return null;
                }

                using var stream = new MemoryStream();
                // The writer must be disposed before ToArray so that everything is flushed. The
                // final false leaves the memory stream open for ToArray.
                using (var writer = XmlDictionaryWriter.CreateBinaryWriter(stream, null, null, false))
                {
                    _serializer.WriteObject(writer, value);
                }

                return stream.ToArray();
            }

            public T Decode(byte[] bytes)
            {
                // Max quotas put no size limits on the bytes being read.
                using var reader = XmlDictionaryReader.CreateBinaryReader(bytes, XmlDictionaryReaderQuotas.Max);
                return (T)_serializer.ReadObject(reader);
            }
        }
    }
}
