/*
 * Collects named installer action properties in a dictionary and flattens them into one
 * comma-separated string. A null value yields just the key, and any other value yields key=value.
 */
using Foundation.Annotations;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Foundation.Common.Extensions;

namespace Foundation.Installer.Common
{
    public sealed class ActionPropertiesBuilder : Dictionary<string, object>
    {
        public static ActionPropertiesBuilder Create() => new ActionPropertiesBuilder();

        public static ActionPropertiesBuilder Create(IEnumerable<KeyValuePair<string, object>> enumerable)
        {
            Check.NotNull(enumerable, nameof(enumerable));

            var builder = new ActionPropertiesBuilder();
            foreach (var (key, value) in enumerable)
            {
                // Indexer assignment means a later duplicate key overwrites the earlier value
                // instead of throwing.
                builder[key] = value;
            }
            return builder;
        }

        // example: CABPROP1=VALUE,CABPROP2,CABPROP3=VALUE

        public static string Build(IEnumerable<KeyValuePair<string, object>> enumerable)
        {
            Check.NotNull(enumerable, nameof(enumerable));

            var builder = new StringBuilder(2048);
            foreach (var (key, value) in enumerable)
            {
                // Every entry, the last included, ends with a comma, e.g. {A:"1", B:null} gives
                // "A=1,B,". Values are formatted with the invariant culture, and empty input gives
                // an empty string.
                if (value == null)
                {
                    builder.AppendFormat(CultureInfo.InvariantCulture, "{0},", key);
                }
                else
                {
                    builder.AppendFormat(CultureInfo.InvariantCulture, "{0}={1},", key, value);
                }
            }
            return builder.ToString();
        }

        public string Build() => Build(this);
    }
}
