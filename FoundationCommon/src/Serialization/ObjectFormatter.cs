using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml;
using Foundation.Annotations;
using Newtonsoft.Json;
using Formatting = Newtonsoft.Json.Formatting;

namespace Foundation.Common.Serialization
{
    /// <summary>
    /// Turns objects into JSON or XML and back: plain objects through Json.NET, data contracts
    /// through the data contract serializers.
    /// </summary>
    public static class ObjectFormatter
    {
        private static readonly Encoding Utf8 = new UTF8Encoding(false);

        public static string FormatToJson(object? value)
        {
            return JsonConvert.SerializeObject(value, Formatting.Indented);
        }

        public static T? FromJson<T>(string json)
        {
            Check.NotNull(json, nameof(json));

            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// Writes the value as UTF-8 JSON; the stream stays open.
        /// </summary>
        public static void WriteJson(object? value, Stream stream)
        {
            Check.NotNull(stream, nameof(stream));

            using var writer = new StreamWriter(stream, Utf8, 4096, true);
            JsonSerializer.CreateDefault().Serialize(writer, value);
        }

        /// <summary>
        /// Reads UTF-8 JSON from the stream; the stream stays open.
        /// </summary>
        public static T? ReadJson<T>(Stream stream)
        {
            Check.NotNull(stream, nameof(stream));

            using var reader = new StreamReader(stream, Utf8, true, 4096, true);
            using var jsonReader = new JsonTextReader(reader);
            return JsonSerializer.CreateDefault().Deserialize<T>(jsonReader);
        }

        public static string FormatToXml<T>(T value)
        {
            var serializer = new DataContractSerializer(typeof(T));
            var builder = new StringBuilder();
            using (var writer = XmlWriter.Create(builder, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                serializer.WriteObject(writer, value);
            }

            return builder.ToString();
        }

        public static T? FromXml<T>(string xml)
        {
            Check.NotNull(xml, nameof(xml));

            var serializer = new DataContractSerializer(typeof(T));
            using var reader = XmlReader.Create(new StringReader(xml));
            return (T?)serializer.ReadObject(reader);
        }

        /// <summary>
        /// True for types marked as data contracts (or collection data contracts).
        /// </summary>
        public static bool IsDataContract<T>() => IsDataContract(typeof(T));

        /// <exception cref="InvalidDataContractException">The type is not a data contract.</exception>
        public static void EnsureDataContract(Type type)
        {
            Check.NotNull(type, nameof(type));

            if (!IsDataContract(type))
            {
                throw new InvalidDataContractException($"Type '{type}' is not a data contract.");
            }
        }

        /// <summary>
        /// Data contracts are stored as JSON, which both readers of stored values understand.
        /// </summary>
        public static ObjectFormatterHint GetObjectFormatterHint<T>()
        {
            return ObjectFormatterHint.Json;
        }

        /// <summary>
        /// Writes the data contract in the form the hint asks for and tells which form that was.
        /// </summary>
        public static StreamFormatType SerializeDataContract<T>(T value, Stream stream, ObjectFormatterHint hint)
        {
            return SerializeDataContract(value, typeof(T), stream, hint);
        }

        public static StreamFormatType SerializeDataContract(object? value, Stream stream, ObjectFormatterHint hint)
        {
            return SerializeDataContract(value, value?.GetType() ?? typeof(object), stream, hint);
        }

        /// <summary>
        /// Reads a data contract written by <see cref="SerializeDataContract{T}"/> in either form.
        /// </summary>
        public static T? DeserializeDataContract<T>(Stream stream, ObjectFormatterHint hint)
        {
            Check.NotNull(stream, nameof(stream));

            var buffered = new MemoryStream();
            stream.CopyTo(buffered);
            buffered.Position = 0;

            if (IsText(buffered))
            {
                return (T?)new DataContractJsonSerializer(typeof(T)).ReadObject(buffered);
            }

            using var reader = XmlDictionaryReader.CreateBinaryReader(buffered, XmlDictionaryReaderQuotas.Max);
            return (T?)new DataContractSerializer(typeof(T)).ReadObject(reader);
        }

        public static ISerializerProxy<T> GetSerializer<T>(MarkupType markupType)
        {
            switch (markupType)
            {
                case MarkupType.BinaryJson:
                    return new JsonSerializerProxy<T>();
                default:
                    throw new ArgumentOutOfRangeException(nameof(markupType), markupType, null);
            }
        }

        private static bool IsDataContract(Type type)
        {
            // Serializable types (arrays and lists among them) are data contracts too: the data
            // contract serializers write their fields, or what ISerializable types write.
            return type.IsDefined(typeof(DataContractAttribute), false) || type.IsDefined(typeof(CollectionDataContractAttribute), false)
                   || type.IsSerializable;
        }

        private static StreamFormatType SerializeDataContract(object? value, Type type, Stream stream, ObjectFormatterHint hint)
        {
            Check.NotNull(stream, nameof(stream));

            if (hint == ObjectFormatterHint.Binary)
            {
                using (var writer = XmlDictionaryWriter.CreateBinaryWriter(stream, null, null, false))
                {
                    new DataContractSerializer(type).WriteObject(writer, value);
                }

                return StreamFormatType.Binary;
            }

            new DataContractJsonSerializer(type).WriteObject(stream, value);
            return StreamFormatType.Text;
        }

        private static bool IsText(MemoryStream stream)
        {
            var length = (int)stream.Length;
            var buffer = stream.GetBuffer();
            for (var i = 0; i < length; i++)
            {
                var b = buffer[i];
                if (b == ' ' || b == '\t' || b == '\r' || b == '\n' || b == 0xEF || b == 0xBB || b == 0xBF)
                {
                    continue;
                }

                return b == '{' || b == '[' || b == '"' || b == 'n';
            }

            return true;
        }

        private sealed class JsonSerializerProxy<T> : ISerializerProxy<T>
        {
            public T ReadObject(Stream stream)
            {
                try
                {
                    return ReadJson<T>(stream)!;
                }
                catch (JsonException e)
                {
                    throw new SerializationException(e.Message, e);
                }
            }
        }
    }
}
