using System;
using Foundation.Annotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;

namespace Foundation.Common.Debugging
{
    /// <summary>
    /// One node of the quirks: named sub-containers and values. A missing node reads as empty.
    /// </summary>
    public sealed class QuirkContainer
    {
        private static readonly ILogger Log = LogManager.GetCurrentClassLogger();

        private readonly JToken? _token;

        internal QuirkContainer(JToken? token, bool isEnabled)
        {
            _token = token;
            IsEnabled = isEnabled;
        }

        /// <summary>
        /// Whether any quirks file was found.
        /// </summary>
        public bool IsEnabled { get; }

        public QuirkContainer this[string name]
        {
            get
            {
                Check.NotNull(name, nameof(name));

                return new QuirkContainer((_token as JObject)?[name], IsEnabled);
            }
        }

        /// <summary>
        /// The container of each group in the set, nested in the order of the flags: for example
        /// General | Routing reads this["General"]["Routing"].
        /// </summary>
        public QuirkContainer this[QuirkGroup group]
        {
            get
            {
                var container = this;
                foreach (QuirkGroup flag in Enum.GetValues(typeof(QuirkGroup)))
                {
                    if (flag != 0 && group.HasFlag(flag))
                    {
                        container = container[flag.ToString()];
                    }
                }

                return container;
            }
        }

        /// <summary>
        /// The value under the key, or this node's own value when no key is given. A missing value,
        /// or one that does not convert to T, reads as default(T).
        /// </summary>
        public QuirkValue<T> Get<T>(string? key = null)
        {
            var token = key == null ? _token : (_token as JObject)?[key];
            if (token == null || token.Type == JTokenType.Null || token.Type == JTokenType.Undefined)
            {
                return new QuirkValue<T>(default!, false);
            }

            try
            {
                return new QuirkValue<T>(token.ToObject<T>()!, true);
            }
            catch (Exception ex) when (ex is JsonException || ex is ArgumentException || ex is FormatException || ex is InvalidCastException)
            {
                Log.Warn(ex, "Quirk {0} is not a {1}.", token.Path, typeof(T));
                return new QuirkValue<T>(default!, false);
            }
        }
    }
}
