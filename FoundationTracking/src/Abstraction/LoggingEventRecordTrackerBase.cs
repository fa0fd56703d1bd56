/*
 * Decorates another record tracker so that each record is logged at trace level with the platform
 * name before being forwarded. Flushing passes straight through to the wrapped tracker. Derived
 * classes supply only PlatformName.
 */
using System.Threading.Tasks;
using Foundation.Logging;
using Microsoft.Extensions.Logging;

namespace Foundation.Tracking.Abstraction;

public abstract class LoggingEventRecordTrackerBase : IEventRecordTracker
{
    private readonly ILogger _logger;
    private readonly IEventRecordTracker _decoratee;

    protected abstract string PlatformName { get; }

    protected LoggingEventRecordTrackerBase(
        ILogger<LoggingEventRecordTrackerBase> logger,
        IEventRecordTracker decoratee)
    {
        Annotations.Check.NotNull(logger);
        Annotations.Check.NotNull(decoratee);

        _logger = logger;
        _decoratee = decoratee;
    }

    public void Track(EventRecord record)
    {
        Annotations.Check.NotNull(record);

        LoggingRecord(record);

        // Forwarding happens after logging, so a record is logged even if the wrapped tracker then
        // throws.
        _decoratee.Track(record);
    }

    public Task FlushAsync()
    {
        return _decoratee.FlushAsync();
    }

    private void LoggingRecord(EventRecord e)
    {
        // Returning early skips JSON serialization of the record whenever trace logging is off.
        if (_logger.IsEnabled(LogLevel.Trace) == false)
        {
            return;
        }

        var str = e.ToStringJson(true);

        // Since the log levels are not the same for each platform, I'm going to go one level lower
        _logger.Trace($"Track - {{Platform}} - {{{nameof(e.CreatedAt)}}} - {{Message}}", PlatformName, e.CreatedAt, str);
    }
}
