using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Foundation.Annotations;
using Newtonsoft.Json.Linq;

namespace Foundation.Common.Reflection
{
    /// <summary>
    /// Answers questions about types: how they are named, stored and converted.
    /// </summary>
    public static class TypeTraits
    {
        /// <summary>
        /// System types that are stored and passed as plain values although their type code is
        /// <see cref="TypeCode.Object"/>.
        /// </summary>
        private static readonly HashSet<Type> WellKnownSystemTypes = new HashSet<Type>
        {
            typeof(Guid),
            typeof(TimeSpan),
            typeof(DateTimeOffset),
            typeof(Uri),
            typeof(Version),
        };

        /// <summary>
        /// Gets a readable name of <typeparamref name="T"/>, such as <c>List&lt;String&gt;</c>.
        /// </summary>
        public static string GetPrettyTypeName<T>() => GetPrettyTypeName(typeof(T));

        /// <summary>
        /// Gets a readable name of <paramref name="type"/>, such as <c>List&lt;String&gt;</c>.
        /// </summary>
        public static string GetPrettyTypeName([NotNull] this Type type)
        {
            Check.NotNull(type, nameof(type));

            if (type.IsArray)
                return GetPrettyTypeName(type.GetElementType()!) + "[" + new string(',', type.GetArrayRank() - 1) + "]";

            if (!type.IsGenericType)
                return type.Name;

            var name = type.Name;
            var tick = name.IndexOf('`');
            if (tick >= 0)
                name = name.Substring(0, tick);

            return name + "<" + string.Join(", ", type.GetGenericArguments().Select(GetPrettyTypeName)) + ">";
        }

        /// <summary>
        /// Gets the type code of <typeparamref name="T"/>; a nullable type gives the code of its underlying type.
        /// </summary>
        public static TypeCode GetTypeCode<T>() => GetTypeCode(typeof(T));

        /// <summary>
        /// Gets the type code of <paramref name="type"/>; a nullable type gives the code of its underlying type.
        /// </summary>
        public static TypeCode GetTypeCode([CanBeNull] Type? type)
        {
            if (type == null)
                return TypeCode.Empty;

            return Type.GetTypeCode(Nullable.GetUnderlyingType(type) ?? type);
        }

        /// <summary>
        /// Gets whether <paramref name="type"/> is <c>byte[]</c>.
        /// </summary>
        public static bool IsByteArray([CanBeNull] this Type? type) => type == TypeCache.ByteArray;

        /// <summary>
        /// Gets whether <paramref name="type"/> is a system type that is passed as a plain value
        /// (<see cref="Guid"/>, <see cref="TimeSpan"/>, <see cref="DateTimeOffset"/>, <see cref="Uri"/>, <see cref="Version"/>).
        /// </summary>
        public static bool IsWellKnownSystemType([CanBeNull] this Type? type)
        {
            if (type == null)
                return false;

            return WellKnownSystemTypes.Contains(Nullable.GetUnderlyingType(type) ?? type);
        }

        /// <summary>
        /// Gets whether <paramref name="type"/> is a JSON token.
        /// </summary>
        public static bool IsJToken([NotNull] this Type type) => typeof(JToken).IsAssignableFrom(type);

        /// <summary>
        /// Gets whether <paramref name="type"/> is a property bag (<c>IDictionary&lt;string, object&gt;</c>).
        /// </summary>
        public static bool IsPropertyBag([NotNull] this Type type) => typeof(IDictionary<string, object>).IsAssignableFrom(type);

        /// <summary>
        /// Gets whether <paramref name="type"/> is a collection of objects (<c>ICollection&lt;object&gt;</c>).
        /// </summary>
        public static bool IsCollectionOfObject([NotNull] this Type type) => typeof(ICollection<object>).IsAssignableFrom(type);

        /// <summary>
        /// Gets whether <typeparamref name="T"/> has a type converter that turns it into a string
        /// and back.
        /// </summary>
        public static bool HasStringRoundtripTypeConverter<T>() => HasStringRoundtripTypeConverter(typeof(T));

        /// <summary>
        /// Gets whether <paramref name="type"/> has a type converter that turns it into a string
        /// and back.
        /// </summary>
        public static bool HasStringRoundtripTypeConverter([NotNull] this Type type)
        {
            Check.NotNull(type, nameof(type));

            var converter = TypeDescriptor.GetConverter(type);
            return converter.GetType() != typeof(TypeConverter)
                   && converter.CanConvertTo(typeof(string))
                   && converter.CanConvertFrom(typeof(string));
        }

        /// <summary>
        /// Turns a value into the plainest form that keeps its meaning: an enumeration becomes its
        /// name, a character a string; any other value is returned as it is.
        /// </summary>
        public static object? Decay([CanBeNull] object? value)
        {
            switch (value)
            {
                case Enum enumValue:
                    return enumValue.ToString();
                case char character:
                    return character.ToString();
                default:
                    return value;
            }
        }
    }
}
