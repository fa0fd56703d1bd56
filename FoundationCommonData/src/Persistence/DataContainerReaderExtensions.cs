using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Text;
using Foundation.Annotations;
using Foundation.Common.Reflection;
using Foundation.Common.Serialization;
using NLog;

namespace Foundation.Common.Data.Persistence
{
    /// <summary>
    /// Typed reads over data containers.
    /// </summary>
    public static class DataContainerReaderExtensions
    {
        private static readonly ILogger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Tries to read the value stored under <paramref name="key"/> as <typeparamref name="T"/>.
        /// </summary>
        public static bool TryRead<T>([NotNull] this IDataContainerReader reader, string key, [MaybeNullWhen(false)] out T value)
        {
            Check.NotNull(reader, nameof(reader));

            if (reader.TryRead(key, typeof(T), out var data) && data is T typed)
            {
                value = typed;
                return true;
            }

            value = default;
            return false;
        }

        /// <summary>
        /// Reads the value stored under <paramref name="key"/>, or <c>default</c> when there is none.
        /// </summary>
        public static T? Read<T>([NotNull] this IDataContainerReader reader, string key)
        {
            return reader.TryRead(key, out T value) ? value : default;
        }

        /// <summary>
        /// Reads the value stored under <paramref name="key"/>, or <paramref name="defaultValue"/> when there is none.
        /// </summary>
        public static T Read<T>([NotNull] this IDataContainerReader reader, string key, T defaultValue)
        {
            return reader.TryRead(key, out T value) ? value : defaultValue;
        }

        /// <summary>
        /// Reads a value written by <see cref="DataContainerExtensions.WriteAny{T}"/>: values stored as they
        /// are are read directly, data contracts are deserialized from the text or bytes stored.
        /// Returns false, logging the cause, when the value is missing or cannot be read.
        /// </summary>
        public static bool TryReadAny<T>([NotNull] this IDataContainerReader reader, string key, [MaybeNullWhen(false)] out T value)
        {
            Check.NotNull(reader, nameof(reader));

            try
            {
                var type = typeof(T);
                var typeCode = TypeTraits.GetTypeCode(type);
                if (typeCode != TypeCode.Object
                    || TypeTraits.IsByteArray(type)
                    || TypeTraits.IsWellKnownSystemType(type)
                    || TypeTraits.HasStringRoundtripTypeConverter<T>())
                {
                    return reader.TryRead(key, out value);
                }

                if (ObjectFormatter.IsDataContract<T>() && reader.TryRead(key, typeof(object), out var data) && data != null)
                {
                    var bytes = data as byte[] ?? Encoding.UTF8.GetBytes(Convert.ToString(data, CultureInfo.InvariantCulture));
                    using (var stream = new MemoryStream(bytes))
                    {
                        value = ObjectFormatter.DeserializeDataContract<T>(stream, ObjectFormatter.GetObjectFormatterHint<T>());
                        return value != null;
                    }
                }
            }
            catch (Exception err)
            {
                logger.Error(err, CultureInfo.InvariantCulture, "Failed to read value of type {0} with key {1} from {2}.", TypeTraits.GetPrettyTypeName<T>(), key, reader);
            }

            value = default;
            return false;
        }
    }
}
