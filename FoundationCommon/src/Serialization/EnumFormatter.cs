using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.Serialization;

namespace Foundation.Common.Serialization
{
    /// <summary>
    /// The text of enum values for reports: the <see cref="EnumMemberAttribute"/> value of a
    /// member when it has one, else its name.
    /// </summary>
    public static class EnumFormatter<TEnum>
        where TEnum : struct, Enum
    {
        private static readonly ConcurrentDictionary<TEnum, string> Texts = new ConcurrentDictionary<TEnum, string>();

        public static string ToString(TEnum value)
        {
            return Texts.GetOrAdd(value, v =>
            {
                var name = v.ToString();
                var member = typeof(TEnum).GetField(name, BindingFlags.Public | BindingFlags.Static);
                return member?.GetCustomAttribute<EnumMemberAttribute>()?.Value ?? name;
            });
        }
    }
}
