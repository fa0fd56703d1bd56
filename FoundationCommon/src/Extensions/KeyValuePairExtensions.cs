using System.Collections.Generic;

namespace Foundation.Common.Extensions
{
    /// <summary>
    /// Extension methods over key and value pairs.
    /// </summary>
    public static class KeyValuePairExtensions
    {
        /// <summary>
        /// Splits the pair into its key and value, as in <c>foreach (var (key, value) in dictionary)</c>.
        /// </summary>
        public static void Deconstruct<TKey, TValue>(this KeyValuePair<TKey, TValue> pair, out TKey key, out TValue value)
        {
            key = pair.Key;
            value = pair.Value;
        }
    }
}
