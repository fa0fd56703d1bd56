/*
 * Adds a "ts" entry to event data. Its value is the long stored under payload, then time, when the
 * data holds one; otherwise it is the current UTC time in Unix milliseconds. All original entries
 * are copied after it.
 */
using System.Collections.ObjectModel;
using Foundation.Common.Extensions;
using Foundation.Installer.Common.Extensions;

namespace Foundation.Installer.Common.Tracking;

public sealed class UnixTimestampEventBuilder : IEventBuilder
{
    private const string PayloadKey = "payload";
    private const string TimeKey = "time";
    private const string TimestampKey = "ts"; // Unix time stamp

    private static long GetTimestamp(IReadOnlyDictionary<string, object> data)
    {
        // A time value of any other type, such as an int or a DateTime, falls through to the
        // current time.
        if (data is not null && data.TryGetValue(PayloadKey, out var payloadObj) &&
            payloadObj is IReadOnlyDictionary<string, object> payload &&
            payload.TryGetValue(TimeKey, out var time) &&
            time is long timeTicks)
            return timeTicks;

        return DateTime.UtcNow.ToUnixTimeMilliseconds();
    }

    public IReadOnlyDictionary<string, object> UpdateProperties(IReadOnlyDictionary<string, object> data)
    {
        var timestamp = GetTimestamp(data);

        var source = new Dictionary<string, object>
        {
            [TimestampKey] = timestamp
        };

        // A "ts" key already present in the input is skipped, so the computed timestamp always
        // wins.
        if (data is not null)
            foreach (var (key, value) in data)
                if (!source.ContainsKey(key))
                    source.Add(key, value);

        return new ReadOnlyDictionary<string, object>(source);
    }
}
