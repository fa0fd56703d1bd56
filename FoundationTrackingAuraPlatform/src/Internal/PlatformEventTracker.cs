/*
 * Routes tracked events to this backend through feature plugins. Track returns early if tracking
 * is disabled, if the target list excludes this backend, if the event has no name, if no plugin
 * matches the source, or if the event is black-listed. A surviving event has its properties
 * updated by the base class, is stripped of black-listed property keys, and is built into a record
 * by the plugin's factory. That record is handed to the record tracker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;
using Foundation.Composition.Extensibility;
using Foundation.Tracking.AuraPlatform.Abstraction;
using Foundation.Tracking.Abstraction;
using Foundation.Tracking.Distribution.Events;
using Microsoft.Extensions.Logging;
namespace Foundation.Tracking.AuraPlatform.Internal;
internal sealed class PlatformEventTracker : EventTrackerBase
{
    private readonly ILogger _logger;
    private readonly IPluginCatalog<IPlatformEventTrackerPlugin> _pluginCatalog;
    private readonly IPlatformEventRecordTracker _eventRecordTracker;
    /// <summary>
    /// Only set through the init accessor of IsEnabled, so it stays false, and Track does nothing,
    /// unless it is set during object initialization.
    /// </summary>
    private readonly bool _isEnabled;
    public PlatformEventTracker(
        ILogger<PlatformEventTracker> logger,
        IPluginCatalog<IPlatformEventTrackerPlugin> pluginCatalog,
        IEventBuilder globalPropertiesEventBuilder,
        IPlatformEventRecordTracker eventRecordTracker) : base(globalPropertiesEventBuilder, eventRecordTracker)
    {
        Check.NotNull(logger, nameof(logger));
        Check.NotNull(pluginCatalog, nameof(pluginCatalog));
        Check.NotNull(eventRecordTracker, nameof(eventRecordTracker));
        _logger = logger;
        _pluginCatalog = pluginCatalog;
        _eventRecordTracker = eventRecordTracker;
    }
    protected override bool IsEnabled
    {
        get => _isEnabled;
        init => _isEnabled = value;
    }
    public override void Track(EventMetadata eventMetadata, IReadOnlyDictionary<string, object> propertyBag)
    {
        if (!IsEnabled)
            return;
        // An empty target list means any backend. A non-empty list must contain this backend's
        // name; for example, a list of just "X" skips the event.
        if (eventMetadata.Target.Values.Count > 0 && !eventMetadata.Target.Values.Contains(Constants.BackendName))
        {
            _logger.LogDebug("[{0}] {1} event will not track due to target missmatch", Constants.BackendName, eventMetadata.EventName);
            return;
        }
        if (string.IsNullOrEmpty(eventMetadata.EventName))
        {
            _logger.LogDebug("[{0}] {1} event will not track due to there are no event name", Constants.BackendName, eventMetadata.EventName);
            return;
        }
        // The first plugin whose Feature equals SourceName, ignoring case, wins. An empty-string
        // SourceName matches the general plugin, whose Feature is empty, but a null SourceName
        // does not.
        var eventTracker = _pluginCatalog
            .Plugins
            .FirstOrDefault(x => string.Equals(x.Feature, eventMetadata.SourceName, StringComparison.OrdinalIgnoreCase));
        if (eventTracker == null)
        {
            _logger.LogDebug("[{0}] {1} event will not track due to there are no event tracker for '{2}' event source", Constants.BackendName, eventMetadata.EventName, eventMetadata.SourceName);
            return;
        }
        if (eventTracker.EventsBlackList.Contains(eventMetadata.EventName))
        {
            _logger.LogDebug("[{0}] {1} event will not track due to it black listed for feature", Constants.BackendName, eventMetadata.EventName);
            return;
        }
        var properties = UpdateProperties(eventMetadata.EventName, propertyBag);
        var filtered = Filter(eventTracker, eventMetadata.EventName, properties);
        // The plugin's own factory decides the record's feature value and payload shape.
        var record = eventTracker.EventRecordFactory.Create(eventMetadata.EventName, filtered);
        _eventRecordTracker.Track(record);
    }
    /// <summary>
    /// Builds a new dictionary with black-listed keys removed at every level. For example, with a
    /// default list, {User-key: x, "a": {PageViewUri-key: y, "b": 1}} becomes {"a": {"b": 1}}.
    /// Values that are not dictionaries are copied as they are.
    /// </summary>
    private static Dictionary<string, object> Filter(IPlatformEventTrackerPlugin plugin, string eventName, IDictionary<string, object> properties)
    {
        var result = new Dictionary<string, object>();
        foreach (var kvp in properties)
        {
            if (plugin.PropertiesBlackList.Contains(kvp.Key))
                continue;
            // Object-valued dictionaries are checked first. JToken-valued ones, such as a JObject,
            // fall to the next branch.
            if (kvp.Value is IDictionary<string, object> nestedProperties)
            {
                var filtered = Filter(plugin, eventName, nestedProperties);
                result.Add(kvp.Key, filtered);
                continue;
            }
            if (kvp.Value is IDictionary<string, Newtonsoft.Json.Linq.JToken> nestedProperties2)
            {
                // Re-typing the values lets the same recursion run on them. Nested JObjects inside
                // still match the JToken branch, and the filtered result becomes a plain
                // Dictionary.
                var converted = nestedProperties2.ToDictionary(x => x.Key, x => (object)x.Value);
                var filtered = Filter(plugin, eventName, converted);
                result.Add(kvp.Key, filtered);
                continue;
            }
            result.Add(kvp.Key, kvp.Value);
        }
        return result;
    }
}
