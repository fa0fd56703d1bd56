/*
 * Pairs a string key with an untyped value; both remain settable after construction.
 */
namespace Backend.UserApi.Misc;

internal class QueryKeyValue
{
    internal QueryKeyValue(string key, object value)
    {
        this.Key = key;
        this.Value = value;
    }

    internal string Key { get; set; }

    internal object Value { get; set; }
}
