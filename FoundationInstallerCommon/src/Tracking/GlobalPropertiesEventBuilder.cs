/*
 * Merges registered global properties into an event payload. AddGlobalProperty stores one value
 * factory per key and replaces any earlier factory for that key. UpdateProperties copies the
 * payload and adds each global property whose key the payload lacks, calling its factory at that
 * moment.
 */
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using Foundation.Annotations;
using Foundation.Common.Extensions;

namespace Foundation.Installer.Common.Tracking;

public sealed class GlobalPropertiesEventBuilder : IEventBuilder
{
    private readonly ConcurrentDictionary<string, Func<object>> _globalProperties = [];

    public void AddGlobalProperty(string key, Func<object> valueFactory)
    {
        Check.NotEmpty(key);

        _globalProperties.AddOrUpdate(key, valueFactory, (_, _) => valueFactory);
    }

    public IReadOnlyDictionary<string, object> UpdateProperties(IReadOnlyDictionary<string, object> payload)
    {
        IDictionary<string, object> globalData = new Dictionary<string, object>();

        if (payload is not null)
            foreach (var pair in payload)
                globalData.Add(pair);

        foreach (var (key, valueFactory) in _globalProperties)
        {
            // A payload value wins over a global property with the same key.
            if (globalData.ContainsKey(key))
                continue;

            globalData[key] = valueFactory();
        }

        return new ReadOnlyDictionary<string, object>(globalData);
    }
}
