/*
 * Sends tracking events to the reporting server over HTTP. Track starts one background task per
 * event that prepares and serializes the data, resolves a primary domain URL and posts it through
 * a retry policy, and each retry switches the URL to a backup domain. A counter of active tasks,
 * guarded by _lock, resets _noTasksEvent when the first task starts and sets it when the last one
 * ends. Dispose therefore can wait up to ten seconds for pending posts. Posting failures are
 * logged and not passed to the caller.
 */
using Foundation.Annotations;
using Foundation.Installer.Common.Logging;
using Foundation.Tracking;
using System.Net.Http;

namespace Foundation.Installer.Common.Tracking;

internal sealed class WebEventTracker : BaseEventTracker, IWebEventTracker
{
    private static readonly TimeSpan DisposeTimeout = TimeSpan.FromSeconds(10);
    private readonly ITrackingDomainsProvider _domainsProvider;
    private readonly HttpClient _httpClient;
    private readonly ILogger _logger;
    private readonly RetryPolicy _retryPolicy;
    private readonly object _lock = new();
    /// <summary>
    /// Starts signaled because no tasks are running yet.
    /// </summary>
    private readonly ManualResetEventSlim _noTasksEvent = new(true);
    private int _activeTasks;
    private bool _disposed;

    public WebEventTracker(
        IGlobalPropertiesService globalPropertiesService,
        ITrackingDomainsProvider domainsProvider,
        HttpClient httpClient,
        ILogger logger)
        : base(globalPropertiesService)
    {
        _domainsProvider = Check.NotNull(domainsProvider);
        _httpClient = Check.NotNull(httpClient);
        _logger = Check.NotNull(logger);

        // Only HttpRequestException is retried, which PostDataAsync raises through
        // EnsureSuccessStatusCode on a non-success status; OnRetryPostData is the callback run on
        // each retry.
        _retryPolicy = RetryPolicy.Handle<HttpRequestException>(3, TimeSpan.FromMilliseconds(200), OnRetryPostData);
    }

    public void Dispose()
    {
        var callDispose = false;
        lock (_lock)
        {
            if (_disposed)
                return;

            // The flag is set under the lock, so a concurrent Track either sees it and throws or
            // has already counted its task before Dispose starts waiting.
            _disposed = true;
            callDispose = true;
        }

        if (callDispose)
        {
            // Wait until all tasks are done
            if (!_noTasksEvent.Wait(DisposeTimeout))
                _logger.Log("Reporting tasks ({0}) were not finished in allocated timeout {1} sec", _activeTasks, DisposeTimeout.TotalSeconds);

            _noTasksEvent.Dispose();
        }
    }

    public override void Track(EventMetadata eventMetadata, IReadOnlyDictionary<string, object> payload)
    {
        lock (_lock)
        {
            ThrowIfDisposed();

            // Incrementing and resetting under the same lock as the decrement keeps the event
            // unsignaled whenever at least one task is running.
            if (_activeTasks++ == 0)
                _noTasksEvent.Reset();

            _ = Task.Run(async () =>
            {
                try
                {
                    var trackData = Prepare(eventMetadata.EventName, payload);

                    var json = SerializeData(trackData);
                    // The URL and body travel in the retry context so that OnRetryPostData can
                    // swap the URL between attempts.
                    var context = new Dictionary<string, object>
                    {
                        ["RetryContextData"] = new RetryContextData(
                            await _domainsProvider.GetPrimaryDomainAsync().ConfigureAwait(false),
                            json)
                    };

                    await _retryPolicy.ExecuteAsync(Foo, context).ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    _logger.Log("{0}: Unable to post event '{1}' \r\n {2}", nameof(PostDataAsync), eventMetadata, e);
                }
                finally
                {
                    lock (_lock)
                        if (--_activeTasks == 0)
                            _noTasksEvent.Set();
                }
            });
        }
    }

    private static HttpContent CreateContent(string data)
        => new StringContent(data, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded");

    private async Task Foo(IDictionary<string, object> context)
    {
        if (context?["RetryContextData"] is not RetryContextData data)
        {
            _logger.Log("Unable to read context data");
            return;
        }

        var (url, postData) = data;
        await PostDataAsync(url, postData).ConfigureAwait(false);
    }

    private async Task PostDataAsync(Uri url, string postData)
    {
        HttpContent content = CreateContent(postData);
        using var response = await _httpClient.PostAsync(url, content).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
    }

    private void OnRetryPostData(Exception exception, int attempt, TimeSpan pause, IDictionary<string, object> context)
    {
        if (context?["RetryContextData"] is not RetryContextData data)
        {
            _logger.Log("Unable to read context data");
            return;
        }

        _logger.Log("{0}: Failed to post event data to address '{1}', retry {2} after {3} \r\n {4}", nameof(PostDataAsync), data.Url, attempt, pause, exception);

        // The record is immutable, so a copy with the backup URL replaces the context entry, and
        // the next call to Foo reads it from there. The backup lookup blocks on the async call,
        // which completes once the domain load has finished.
        context["RetryContextData"] = data with
        {
            Url = _domainsProvider.GetBackupDomainAsync().GetAwaiter().GetResult()
        };
    }

    private void ThrowIfDisposed()
    {
        if (_disposed)
            throw new ObjectDisposedException(this.GetType().Name);
    }

    private sealed record RetryContextData(Uri Url, string Data);
}
