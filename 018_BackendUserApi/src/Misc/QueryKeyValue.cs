/*
 * Holds one query parameter as a string key and an untyped value, both settable after
 * construction.
 */
namespace Backend.UserApi.Misc
{
    internal sealed class QueryKeyValue
    {
        internal QueryKeyValue(string key, object value)
        {
            Key = key;
            Value = value;
        }

        internal string Key { get => key; set => key = value; }
        internal object Value { get => obj; set => obj = value; }

        string key;
        object obj;
    }
}
