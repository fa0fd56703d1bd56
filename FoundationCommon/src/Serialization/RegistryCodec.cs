using System;
using System.ComponentModel;
using System.Globalization;
using Microsoft.Win32;

namespace Foundation.Common.Serialization
{
    /// <summary>
    /// Converts values to the forms the registry stores and back.
    /// </summary>
    public static class RegistryCodec
    {
        /// <summary>
        /// Replaces <paramref name="value"/> with a form the registry stores and gives the kind to
        /// store it as: text, lists of text and bytes as they are; numbers and flags as DWORD or
        /// QWORD when <paramref name="useOptimalFormat"/> is set, otherwise everything else as
        /// invariant text.
        /// </summary>
        public static RegistryValueKind ToRegistryValue(ref object value, bool useOptimalFormat)
        {
            // Text, text lists and bytes keep their own kinds whatever useOptimalFormat is. value
            // must not be null, since the final fallback calls value.GetType().
            switch (value)
            {
                case string _:
                    return RegistryValueKind.String;
                case string[] _:
                    return RegistryValueKind.MultiString;
                case byte[] _:
                    return RegistryValueKind.Binary;
            }

            if (useOptimalFormat)
            {
                switch (value)
                {
                    case bool flag:
                        value = flag ? 1 : 0;
                        return RegistryValueKind.DWord;
                    case Enum e:
                        // Convert.ToInt32 is checked: an enum value outside the Int32 range throws
                        // OverflowException.
                        value = Convert.ToInt32(e, CultureInfo.InvariantCulture);
                        return RegistryValueKind.DWord;
                    case byte _:
                    case sbyte _:
                    case short _:
                    case ushort _:
                    case int _:
                        value = Convert.ToInt32(value, CultureInfo.InvariantCulture);
                        return RegistryValueKind.DWord;
                    case uint u:
                        // The bits are kept, not the number. For example, 4294967295 is stored as
                        // -1, which is the same 32 bits in a DWORD.
                        value = unchecked((int)u);
                        return RegistryValueKind.DWord;
                    case long _:
                        return RegistryValueKind.QWord;
                    case ulong ul:
                        // Likewise, ulong.MaxValue is stored as -1 in a QWORD.
                        value = unchecked((long)ul);
                        return RegistryValueKind.QWord;
                }
            }

            // float, double, decimal, char, DateTime and similar types always become invariant
            // text, even with useOptimalFormat set.
            value = value is IFormattable formattable
                ? formattable.ToString(null, CultureInfo.InvariantCulture)
                : TypeDescriptor.GetConverter(value.GetType()).ConvertToInvariantString(value) ?? string.Empty;
            return RegistryValueKind.String;
        }

        /// <summary>
        /// Converts a value read from the registry to <paramref name="targetType"/> in place; false
        /// when it cannot be.
        /// </summary>
        public static bool TryDecode(ref object value, Type targetType)
        {
            // For Nullable<T> the target is T. A value already of that type is left as it is.
            var type = Nullable.GetUnderlyingType(targetType) ?? targetType;
            if (type.IsInstanceOfType(value))
            {
                return true;
            }

            try
            {
                // Any value can become text; for example, a DWORD 5 becomes "5".
                if (type == typeof(string))
                {
                    value = Convert.ToString(value, CultureInfo.InvariantCulture);
                    return true;
                }

                // Numbers turn into flags, with any nonzero value meaning true. Text such as
                // "True" goes to the type converter below.
                if (type == typeof(bool) && !(value is string))
                {
                    value = Convert.ToInt64(value, CultureInfo.InvariantCulture) != 0;
                    return true;
                }

                if (type.IsEnum)
                {
                    // Names match ignoring case, and numeric text such as "3" is also accepted.
                    // Numbers need not be defined members.
                    value = value is string name
                        ? Enum.Parse(type, name, true)
                        : Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
                    return true;
                }

                if (value is string text)
                {
                    var converter = TypeDescriptor.GetConverter(type);
                    if (converter.CanConvertFrom(typeof(string)))
                    {
                        value = converter.ConvertFromInvariantString(text)!;
                        return true;
                    }

                    return false;
                }

                // Convert.ChangeType is checked: a value out of the target's range throws
                // OverflowException, which gives false.
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
                {
                    value = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                    return true;
                }
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException || e is NotSupportedException)
            {
            }

            // Reached when no rule applies (for example, bytes to int) or a listed exception was
            // caught. Any other exception propagates.
            return false;
        }
    }
}
