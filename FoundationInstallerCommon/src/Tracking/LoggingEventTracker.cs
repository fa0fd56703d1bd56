/*
 * Writes tracking events to the installer log instead of sending them. Track prepares the event
 * data through the base class. LogEvent then logs only the event name when that data is null or
 * empty; otherwise it logs the name followed by the data as JSON on a new line.
 */
using Foundation.Annotations;
using Foundation.Installer.Common.Logging;
using Foundation.Tracking;
using Newtonsoft.Json.Linq;

namespace Foundation.Installer.Common.Tracking;

internal sealed class LoggingEventTracker : BaseEventTracker, ILoggingEventTracker
{
    private readonly ILogger _logger;

    public LoggingEventTracker(
        IGlobalPropertiesService globalPropertiesService,
        ILogger logger)
        : base(globalPropertiesService)
    {
        Check.NotNull(logger);

        _logger = logger;
    }

    public override void Track(EventMetadata eventMetadata, IReadOnlyDictionary<string, object> payload)
    {
        var trackData = Prepare(eventMetadata.EventName, payload);

        LogEvent(eventMetadata.EventName, trackData);
    }

    private void LogEvent(string eventName, IReadOnlyDictionary<string, object> data)
    {
        if (data is null || data.Count == 0)
        {
            _logger.Log("Event: {0}", eventName);
            return;
        }

        // JObject.FromObject turns the dictionary into a JSON object whose keys are the dictionary
        // keys.
        var json = JObject.FromObject(data).ToString();

        _logger.Log("Event: {0} {1} payload: {2}", eventName, Environment.NewLine, json);
    }
}
