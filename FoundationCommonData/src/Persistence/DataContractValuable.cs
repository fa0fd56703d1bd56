/*
 * Stores a value under a key as a serialized data contract and reads it back into a T. WriteValue
 * serializes through ObjectFormatter and keeps JSON output as a UTF-8 string and every other
 * format as a byte array. TryReadValue turns the stored string or bytes back into a stream and
 * deserializes it with the same formatter hint. A read that fails to deserialize is logged and
 * reported as a miss instead of throwing.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;
using Foundation.Annotations;
using Foundation.Common.Reflection;
using Foundation.Common.Serialization;

namespace Foundation.Common.Data.Persistence
{
    [System.Diagnostics.DebuggerDisplay("(UNAVAILABLE)")]
    internal sealed class DataContractValuable<T> : DataContainerValuable<T>
    {
        private readonly ILogger logger_;

        /// <summary>
        /// Given to both SerializeDataContract and DeserializeDataContract, so reads and writes of
        /// this value use the same formatter settings.
        /// </summary>
        private readonly ObjectFormatterHint objectFormatterHint_;

        public DataContractValuable(IDataContainer container, string key, T defaultValue, IEqualityComparer<T> comparer, ILogger logger, ObjectFormatterHint hint) :
            base(container, key, defaultValue, comparer)
        {
            Check.NotNull(logger, nameof(logger));
            Check.NotNull(hint, nameof(hint));

            logger_ = logger;
            objectFormatterHint_ = hint;
        }

        protected override bool TryReadValue(IDataContainer container, string key, [MaybeNullWhen(false)] out T value)
        {
            // Reads back either form WriteValue stores: JSON as a string, anything else as bytes.
            if (container.TryRead(key, typeof(object), out var data) && data != null)
            {
                try
                {
                    // Byte arrays are used as they are; any other stored object is turned into
                    // text with the invariant culture and then UTF-8 encoded. This is how the JSON
                    // string written by WriteValue is read back.
                    var bytes = data as byte[] ?? Encoding.UTF8.GetBytes(Convert.ToString(data, System.Globalization.CultureInfo.InvariantCulture));
                    using (var stream = new MemoryStream(bytes))
                    {
                        value = ObjectFormatter.DeserializeDataContract<T>(stream, objectFormatterHint_);
                        // A deserialized null is reported as false, so a stored null reads the
                        // same as a missing key.
                        return value != null;
                    }
                }
                catch (Exception e)
                {
                    // Bad data is only logged; control falls through to the default value and
                    // false below.
                    logger_.Error(e, "Deserializing the {Type} from {Key} failed and is being discarded", TypeTraits.GetPrettyTypeName<T>(), key);
                }
            }

            value = default;
            return false;
        }

        protected override void WriteValue(IDataContainer container, string key, T value)
        {
            object data;

            using (var stream = new MemoryStream())
            {
                // The returned format type decides whether the container receives text or bytes.
                var formatType = ObjectFormatter.SerializeDataContract<T>(value, stream, objectFormatterHint_);

                switch (formatType)
                {
                    default:
                        data = stream.ToArray();
                        break;

                    case StreamFormatType.Json:
                        // GetBuffer exposes the stream's internal buffer without copying it, but
                        // that buffer can be longer than the data written, so decoding stops at
                        // stream.Length.
                        data = Encoding.UTF8.GetString(stream.GetBuffer(), 0, (int)stream.Length);
                        break;

                    case StreamFormatType.BinaryC:
                        data = stream.ToArray();
                        break;
                }
            }

            container.Write(key, data);
        }
    }
}
