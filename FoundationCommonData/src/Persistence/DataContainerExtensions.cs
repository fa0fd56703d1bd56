/*
 * Extension methods that read and write values in data containers in three forms: plain writes,
 * data-contract serialization, and a secure path where a BitCodec encodes the value and
 * ObjectProtector wraps the bytes. Secure reads reverse that path by exposing the protected bytes
 * inside a using block and decoding them. The Try and Safe variants catch failures, log them
 * through the shared class logger, and then report false, a default or a dummy container. The
 * CreateValuable family chooses which Valuable subclass binds a key to a container, using the same
 * type checks that WriteAny uses to pick a storage form.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Text;
using Foundation.Annotations;
using Foundation.Common.Reflection;
using Foundation.Common.Security;
using Foundation.Common.Serialization;
using NLog;

namespace Foundation.Common.Data.Persistence
{
    public static class DataContainerExtensions
    {
        /// <summary>
        /// Shared by every method here and also handed to the valuables these methods create.
        /// </summary>
        private static readonly ILogger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Reads the protected bytes under key and decodes them into a T. A missing key returns
        /// false without logging. A decode or unprotect failure is logged and also returns false
        /// with value set to default, so the result alone does not tell the two cases apart.
        /// </summary>
        public static bool TryReadSecure<T>([NotNull] this IDataContainerReader reader, string key, [MaybeNullWhen(false)] out T value)
        {
            Check.NotNull(reader, nameof(reader));

            if (reader.TryRead<byte[]>(key, out var b))
            {
                try
                {
                    // ExposeBytes gives the unprotected bytes through bytes, and the using block
                    // disposes the returned scope when decoding ends, including when Decode
                    // throws.
                    using (ObjectProtector.ExposeBytes(b, out var bytes))
                    {
                        // The codec method named Decode is what turns the stored bytes back into a
                        // T here.
                        value = BitCodec.GetCodec<T>().Decode(bytes);
                        return true;
                    }
                }
                catch (Exception err)
                {
                    // The reader's ToString and the key together name the entry in the log.
                    logger.Error(err, CultureInfo.InvariantCulture, "Failed to decode type {0} for persisted value with name {1}.{2}. Default value will be used instead.", TypeTraits.GetPrettyTypeName<T>(), reader, key);
                }
            }
            value = default;
            return false;
        }
        
        /// <summary>
        /// Same flow as the IDataContainerReader overload, for a container receiver.
        /// </summary>
        public static bool TryReadSecure<T>([NotNull] this IDataContainer reader, string key, [MaybeNullWhen(false)] out T value)
        {
            Check.NotNull(reader, nameof(reader));

            if (reader.TryRead<byte[]>(key, out var b))
            {
                try
                {
                    using (ObjectProtector.ExposeBytes(b, out var bytes))
                    {
                        value = BitCodec.GetCodec<T>().Decode(bytes);
                        return true;
                    }
                }
                catch (Exception err)
                {
                    logger.Error(err, CultureInfo.InvariantCulture, "Failed to decode type {0} for persisted value with name {1}.{2}. Default value will be used instead.", TypeTraits.GetPrettyTypeName<T>(), reader, key);
                }
            }
            value = default;
            return false;
        }

        /// <summary>
        /// Works like TryReadSecure but returns defaultValue instead of a flag. The default is
        /// included in the error log so the substituted value is visible there.
        /// </summary>
        public static T ReadSecure<T>([NotNull] this IDataContainerReader reader, string key, T defaultValue)
        {
            Check.NotNull(reader, nameof(reader));

            if (reader.TryRead<byte[]>(key, out var b))
            {
                try
                {
                    using (ObjectProtector.ExposeBytes(b, out var bytes))
                    {
                        return BitCodec.GetCodec<T>().Decode(bytes);
                    }
                }
                catch (Exception err)
                {
                    logger.Error(err, CultureInfo.InvariantCulture, "Failed to decode type {0} for persisted value with name {1}.{2}. The default value {3} will be used instead.", TypeTraits.GetPrettyTypeName<T>(), reader, key, defaultValue);
                }
            }
            return defaultValue;
        }
        
        /// <summary>
        /// Same flow as the IDataContainerReader overload, for a container receiver.
        /// </summary>
        public static T ReadSecure<T>([NotNull] this IDataContainer container, string key, T defaultValue)
        {
            Check.NotNull(container, nameof(container));

            if (container.TryRead<byte[]>(key, out var b))
            {
                try
                {
                    using (ObjectProtector.ExposeBytes(b, out var bytes))
                    {
                        return BitCodec.GetCodec<T>().Decode(bytes);
                    }
                }
                catch (Exception err)
                {
                    logger.Error(err, CultureInfo.InvariantCulture, "Failed to decode type {0} for persisted value with name {1}.{2}. The default value {3} will be used instead.", TypeTraits.GetPrettyTypeName<T>(), container, key, defaultValue);
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Writes data in a storage form chosen from T's type code. Empty and DBNull are rejected,
        /// and every other non-Object code goes straight to Write. Object types are checked in
        /// order: byte arrays, string arrays and well-known system types, then types with a string
        /// round-trip converter, all written as they are. Data-contract types are serialized, and
        /// anything else throws.
        /// </summary>
        public static void WriteAny<T>([NotNull] this IDataContainer container, string key, T data)
        {
            Check.NotNull(container, nameof(container));

            // The code comes from T alone, since no value is passed, so the runtime type of data
            // plays no part in the choice.
            switch (TypeTraits.GetTypeCode<T>())
            {
                case TypeCode.Empty:
                case TypeCode.DBNull:
                    throw new InvalidOperationException("Cannot write a type that doesn't inherit the Object class.");
                // The default case sits between the others only in source order. C# matches cases
                // by value, so it still catches every code that is not listed.
                default:
                    container.Write(key, data);
                    break;
                case TypeCode.Object:
                    var type = typeof(T);
                    if (TypeTraits.IsByteArray(type) || type == typeof(string[]) || TypeTraits.IsWellKnownSystemType(type))
                    {
                        container.Write(key, data);
                    }
                    else if (TypeTraits.HasStringRoundtripTypeConverter<T>())
                    {
                        container.Write(key, data);
                    }
                    else if (ObjectFormatter.IsDataContract<T>())
                    {
                        // Ends up holding either a string or a byte array, which is what gets
                        // passed to Write.
                        object x;

                        var hint = ObjectFormatter.GetObjectFormatterHint<T>(); 
                        using (var stream = new MemoryStream())
                        {
                            // The formatter reports which format it produced. Text output is
                            // decoded as UTF-8 and stored as a string, while Binary and any other
                            // result are stored as the raw byte array.
                            switch (ObjectFormatter.SerializeDataContract(data, stream, hint))
                            {
                                case StreamFormatType.Text:
                                    x = Encoding.UTF8.GetString(stream.ToArray());
                                    break;
                                case StreamFormatType.Binary:
                                    x = stream.ToArray();
                                    break;
                                default:
                                    x = stream.ToArray();
                                    break;
                            }
                        }

                        // The write happens after the stream is disposed, which works because
                        // ToArray has already copied the stream's contents into x.
                        container.Write(key, x);
                    }
                    else
                    {
                        throw Errors.TypeNotSupported(type);
                    }
                    break;
            }
        }

        /// <summary>
        /// Encodes value with T's codec, protects the bytes and stores them. A null encoding is
        /// stored as null rather than protected. TryReadSecure and ReadSecure undo these steps in
        /// reverse order.
        /// </summary>
        public static void WriteSecure<T>([NotNull] this IDataContainer container, string key, T value)
        {
            Check.NotNull(container, nameof(container));

            var bytes = BitCodec.GetCodec<T>().Encode(value);
            container.Write(key, bytes != null ? ObjectProtector.ProtectBytes(bytes) : null);
        }

        /// <summary>
        /// Validates the arguments and delegates to CreateValuableImpl, passing the default
        /// equality comparer for T on to the valuable.
        /// </summary>
        public static Valuable<T> CreateValuable<T>([NotNull] this IDataContainer container, string key, T defaultValue)
        {
            Check.NotNull(container, nameof(container));
            Check.NotEmpty(key, nameof(key));
            
            return CreateValuableImpl(container, key, defaultValue, EqualityComparer<T>.Default);
        }
        
        public static Valuable<T> CreateValuable<T>(
            [NotNull] this IDataContainer container,
            string key,
            T defaultValue,
            [NotNull] IEqualityComparer<T> comparer)
        {
            Check.NotNull(container, nameof(container));
            Check.NotEmpty(key, nameof(key));
            Check.NotNull(comparer, nameof(comparer));

            return CreateValuableImpl(container, key, defaultValue, comparer);
        }
        
        /// <summary>
        /// Skips the type checks in CreateValuableImpl and always builds a DataContractValuable,
        /// with the formatter hint derived from T.
        /// </summary>
        public static Valuable<T> CreateDataContractValuable<T>([NotNull] this IDataContainer container, string key, T defaultValue)
        {
            Check.NotNull(container, nameof(container));
            Check.NotEmpty(key, nameof(key));
            
            return new DataContractValuable<T>(
                container,
                key,
                defaultValue,
                EqualityComparer<T>.Default,
                logger,
                ObjectFormatter.GetObjectFormatterHint<T>());
        }
        
        /// <summary>
        /// Same as the overload above, but uses the hint supplied by the caller instead of the one
        /// derived from T.
        /// </summary>
        public static Valuable<T> CreateDataContractValuable<T>(
            [NotNull] this IDataContainer container,
            string key,
            T defaultValue,
            ObjectFormatterHint hint)
        {
            Check.NotNull(container, nameof(container));
            Check.NotEmpty(key, nameof(key));

            return new DataContractValuable<T>(
                container,
                key,
                defaultValue,
                EqualityComparer<T>.Default,
                logger,
                hint);
        }


        /// <summary>
        /// Builds a valuable that stores its value through the BitCodec secure path. No comparer is
        /// passed to it.
        /// </summary>
        public static Valuable<T> CreateSecureValuable<T>([NotNull] this IDataContainer container, string key, T defaultValue)
        {
            Check.NotNull(container, nameof(container));
            Check.NotEmpty(key, nameof(key));

            return new BitCodecSecureValuable<T>(container, key, defaultValue, logger);
        }
        
        /// <summary>
        /// The argument checks run outside the try block, so a null root or an empty name still
        /// throws. Only failures from Open itself are logged and turned into false, with child set
        /// to null.
        /// </summary>
        public static bool TryOpen(this IDataContainer root, string container, [MaybeNullWhen(false)] out IDataContainer child)
        {
            Check.NotNull(root, nameof(root));
            Check.NotEmpty(container, nameof(container));

            try
            {
                child = root.Open(container);
                return true;
            }
            catch (Exception err)
            {
                logger.Error(err, CultureInfo.InvariantCulture, "Failed to open container {0}.", container);
            }
            child = null;
            return false;
        }
        
        /// <summary>
        /// Only key is checked for null. A null value is passed on to Write unchanged.
        /// </summary>
        public static bool TryWrite([NotNull] this IDataContainer root, string key, object value)
        {
            Check.NotNull(root, nameof(root));
            Check.NotNull(key, nameof(key));

            try
            {
                root.Write(key, value);
                return true;
            }
            catch (Exception err)
            {
                logger.Error(err, CultureInfo.InvariantCulture, "Failed to write value with key {0} to container.", key);
                return false;
            }
        }

        /// <summary>
        /// Wraps WriteAny, so unsupported types and the InvalidOperationException for Empty or
        /// DBNull codes are logged and reported as false instead of being thrown.
        /// </summary>
        public static bool TryWriteAny<T>([NotNull] this IDataContainer root, string key, T value)
        {
            Check.NotNull(root, nameof(root));
            Check.NotNull(key, nameof(key));

            try
            {
                WriteAny(root, key, value);
                return true;
            }
            catch (Exception err)
            {
                logger.Error(err, CultureInfo.InvariantCulture, "Failed to write value of type {0} to container.", key);
                return false;
            }
        }

        /// <summary>
        /// Wraps WriteSecure, so failures from encoding, protecting or writing are logged and
        /// reported as false.
        /// </summary>
        public static bool TryWriteSecure<T>([NotNull] this IDataContainer root, string key, T value)
        {
            Check.NotNull(root, nameof(root));
            Check.NotNull(key, nameof(key));

            try
            {
                WriteSecure(root, key, value);
                return true;
            }
            catch (Exception err)
            {
                logger.Error(err, CultureInfo.InvariantCulture, "Failed to write value with ID {0} to container.", key);
                return false;
            }
        }

        /// <summary>
        /// Opens a data container but, unlike Open, suppresses exceptions and returns a dummy implementation instead.
        /// </summary>
        public static IDataContainer SafeOpen([NotNull] this IDataContainer dataContainer, string container)
        {
            Check.NotNull(dataContainer, nameof(dataContainer));

            // TryOpen has already logged any failure, so the dummy is returned with no further
            // message and callers get a non-null container. An empty container name still throws,
            // from TryOpen's argument check.
            if (!dataContainer.TryOpen(container, out var result))
            {
                IDataContainer dummy = new DummyDataContainer();
                return dummy;
            }
            return result;
        }
        
        /// <summary>
        /// Read-only counterpart of TryOpen, with the same split between argument checks that throw
        /// and open failures that are logged.
        /// </summary>
        public static bool TryOpenReadOnly(this IDataContainerReader root, string container, [MaybeNullWhen(false)] out IDataContainerReader child)
        {
            Check.NotNull(root, nameof(root));
            Check.NotEmpty(container, nameof(container));

            try
            {
                child = root.OpenReadOnly(container);
                return true;
            }
            catch (Exception err)
            {
                logger.Error(err, CultureInfo.InvariantCulture, "Failed to open container {0}.", container);
            }
            child = null;
            return false;
        }
        
        /// <summary>
        /// Chooses the valuable class first from the type code of defaultValue's runtime value. It
        /// falls back to T's static type when that code is Empty, as for a null default, or Object.
        /// </summary>
        private static Valuable<T> CreateValuableImpl<T>(
            [NotNull] this IDataContainer container,
            string key,
            T defaultValue,
            [NotNull] IEqualityComparer<T> comparer)
        {
            // Example: with T of object and a default of 5, the code is Int32 and a
            // GenericValuable is returned without looking at T. With a null default,
            // Convert.GetTypeCode gives Empty and T decides the class.
            var tc = Convert.GetTypeCode(defaultValue);
            Type type = null;
            if (tc == TypeCode.Empty || tc == TypeCode.Object)
            {
                type = typeof(T);
                tc = TypeTraits.GetTypeCode(type);
            }

            switch (tc)
            {
                case TypeCode.Empty:
                case TypeCode.DBNull:
                    throw new InvalidOperationException("Unsupported data type considered valuable.");
                default:
                    return new GenericValuable<T>(container, key, defaultValue, comparer);
                case TypeCode.Object:
                    // type is non-null here, because the Object code can only come from the block
                    // above, which assigns type before it recomputes tc.
                    if (TypeTraits.IsByteArray(type) || type == typeof(string[]) || TypeTraits.IsWellKnownSystemType(type))
                    {
                        return new GenericValuable<T>(container, key, defaultValue, comparer);
                    }

                    if (TypeTraits.HasStringRoundtripTypeConverter<T>())
                    {
                        return new GenericValuable<T>(container, key, defaultValue, comparer);
                    }

                    // Data-contract types get a valuable that serializes with the formatter hint
                    // derived from T.
                    if (ObjectFormatter.IsDataContract<T>())
                    {
                        return new DataContractValuable<T>(
                            container,
                            key,
                            defaultValue,
                            comparer,
                            logger,
                            ObjectFormatter.GetObjectFormatterHint<T>());
                    }

                    // Reached when no Object branch matched: not a system type, not convertible to
                    // and from a string, and not a data contract.
                    throw new NotSupportedException("Unsupported data type considered valuable.");
            }
        }
    }
}
