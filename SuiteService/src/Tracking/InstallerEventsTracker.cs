/*
 * Replays events that the installer left in a file under the common data path, then deletes the
 * file. Each line holds Base64-encoded UTF-8 JSON, which is decoded and passed to TrackEvent. A
 * bad line is logged and skipped without stopping the others. TrackEvent requires a non-empty
 * string event name and a dictionary of parameters, and it logs a warning and drops the event
 * otherwise. If an I/O or access error occurs at file level, it is logged and the file may be left
 * in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Extensions;
using Foundation.Common.Serialization;
using Foundation.Sdk;
using Foundation.Tracking;
using Microsoft.Extensions.Logging;

namespace Suite.Service.Tracking
{
    public sealed class InstallerEventsTracker : IInstallerEventsTracker
    {
        private const string EventsFilename = "tracking_events.txt";
        
        public InstallerEventsTracker(ILogger<InstallerEventsTracker> logger,
                                      IEventTracker eventTracker,
                                      IPathCatalog pathCatalog)
        {
            Check.NotNull(logger, nameof(logger));
            Check.NotNull(eventTracker, nameof(eventTracker));
            Check.NotNull(pathCatalog, nameof(pathCatalog));

            _logger = logger;
            _eventTracker = eventTracker;
            _pathCatalog = pathCatalog;
        }
        
        public async Task TrackInstallerEvents()
        {
            // Resolves to <ApplicationCommonDataPath>/AuraRadiance/tracking_events.txt.
            var filePath = Path.Combine(_pathCatalog.ApplicationCommonDataPath, "AuraRadiance", EventsFilename);

            try
            {
                // A missing file means there are no pending events, and nothing is logged.
                if (!File.Exists(filePath))
                    return;

                // Opens the file for asynchronous reads with a 4096-byte buffer. FileShare.Read
                // lets others read the file but not write it while it is open.
                using var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, true);
                using var reader = new StreamReader(fs);
                
                string line;
                
                while ((line = await reader.ReadLineAsync().ConfigureAwait(false)) != null)
                {
                    // Reset on each line, so a Base64 failure logs an empty payload instead of the
                    // previous line's.
                    var payload = string.Empty;
                    
                    try
                    {
                        payload = Encoding.UTF8.GetString(Convert.FromBase64String(line));
                        TrackEvent(payload);
                    }
                    catch (FormatException ex)
                    {
                        _logger.LogError(ex, "Could not parse event from {FilePath}. Payload: {Payload}.", filePath, payload);
                    }
                    catch (DecoderFallbackException ex)
                    {
                        _logger.LogError(ex, "Could not parse event from {FilePath}. Payload: {Payload}.", filePath, payload);
                    }
                }

                // The using declarations would only release the handle at method exit, after
                // File.Delete, and the open handle would block deletion. The later second dispose
                // does nothing.
                reader.Dispose();
                fs.Dispose();
                
                // Runs only after every line is processed, so events that TrackEvent rejected are
                // dropped for good.
                File.Delete(filePath);
            }
            catch (IOException ex)
            {
                _logger.LogError(ex, "Could not read {FilePath}.", filePath);
            }
            catch (UnauthorizedAccessException ex)
            {
                // Opening the file can also raise this exception, although the message mentions
                // only deletion.
                _logger.LogError(ex, "Could not delete {EventsFilename}.", EventsFilename);
            }
            catch (OperationCanceledException)
            {
                // do nothing
            }
        }
        
        /// <summary>
        /// Expects a JSON object with entries under FileKeys.EventName and FileKeys.EventParams,
        /// and returns early with a warning at the first check that fails.
        /// </summary>
        private void TrackEvent(string? trackEventsListJson)
        {
            var currentEventJson = ObjectFormatter.FromJson<Dictionary<string, object>>(trackEventsListJson);

            if (currentEventJson == null)
            {
                _logger.LogWarning("Install Event Json was Empty {EventContent}", trackEventsListJson);
                return;
            }

            if (!currentEventJson.TryGetValue(FileKeys.EventName, out var eventNameRaw))
            {
                _logger.LogWarning("No EventName found in {EventContent}", trackEventsListJson);
                return;
            }

            // A name that is not a string, such as a number, becomes null here and is rejected by
            // the next check.
            var eventName = eventNameRaw as string;
            
            if (eventName is null || eventName.IsEmpty())
            {
                _logger.LogWarning("No EventName found or Event Name was Empty {EventContent}", trackEventsListJson);
                return;
            }

            if (!currentEventJson.TryGetValue(FileKeys.EventParams, out var eventParamsRaw))
            {
                _logger.LogWarning("No EventParams found in {EventContent}", trackEventsListJson);
                return;
            }

            // The params must deserialize to a type implementing IReadOnlyDictionary<string,
            // object>; a JSON array or scalar is rejected.
            var eventParams = eventParamsRaw as IReadOnlyDictionary<string, object>;

            if (eventParams is null)
            {
                _logger.LogWarning("Event Params were not valid  {EventContent}", trackEventsListJson);
                return;
            }
            
            // Tracing runs before Track, so the debug log records the event even if tracking
            // throws.
            TraceInstallerEvents();
            _eventTracker.Track(new EventMetadata(eventName), eventParams);

            void TraceInstallerEvents()
            {
                _logger.LogDebug("Installer_Event: {Name}", eventName);

                // The token and network values are logged only when present.
                if (eventParams.TryGetValue(FileKeys.ETrackerToken, out var token))
                {
                    _logger.LogDebug("Token: {Token}", token);
                }

                if (eventParams.TryGetValue(FileKeys.NetworkInfo, out var network))
                {
                    _logger.LogDebug("Network: {Network}", network);
                }
            }
        }
        
        private readonly ILogger _logger;
        private readonly IEventTracker _eventTracker;
        private readonly IPathCatalog _pathCatalog;
    }
}
