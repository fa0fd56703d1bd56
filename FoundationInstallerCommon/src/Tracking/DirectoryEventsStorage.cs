/*
 * Stores each tracking event as a JSON file with a random ten-digit name and the evt extension in
 * a configured folder. It hands events back in two ways: through ConsumeAll, or through a file
 * watcher that raises EventCreated when the options turn watching on. Push, ConsumeAll and the
 * watcher handler all wait on one mutex named after the events path, so storages on the same path
 * normally take turns to read, write and delete. Reads use DictionaryFromJsonConverter so that
 * payloads come back as dictionaries. Each file is deleted once it has been handled.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;
using Newtonsoft.Json;
using Foundation.Annotations;
using Path = System.IO.Path;

namespace Foundation.Installer.Common.Tracking
{
    /// <summary>
    /// Directory event storage that reserves directory for specific events and save them as <c>json</c>.
    /// </summary>
    /// <seealso cref="IEventsStorage" />
    /// <seealso cref="IDisposable" />
    public sealed class DirectoryEventsStorage : IEventsStorage, IDirectoryEventsConsumer, IDisposable
    {
        #region Fields

        /// <summary>
        /// Used for the watcher filter, the ConsumeAll search pattern and the generated file names,
        /// so these three always match.
        /// </summary>
        private const string DefaultExtension = "evt";

        [NotNull]
        private readonly IDirectoryEventsStorageOptions _options;

        [NotNull]
        private readonly JsonSerializer _serializer;

        /// <summary>
        /// Locked in GenerateUniqueName because Random must not be used from several threads at
        /// once.
        /// </summary>
        [NotNull]
        private readonly Random _random;

        /// <summary>
        /// Held around every read, write and delete of event files.
        /// </summary>
        [NotNull]
        private readonly Mutex _mutex;

        [NotNull]
        private readonly Installer.Common.Logging.ILogger _logger;

        /// <summary>
        /// Null when the options turn watching off; Dispose checks for this.
        /// </summary>
        [CanBeNull]
        private readonly FileSystemWatcher? _watcher;

        #endregion
        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectoryEventsStorage"/> class.
        /// </summary>
        /// <param name="options">The options.</param>
        /// <exception cref="ArgumentNullException">Please specify valid options parameter.</exception>
        public DirectoryEventsStorage([NotNull] IDirectoryEventsStorageOptions options, [NotNull] Installer.Common.Logging.ILogger logger)
        {
            _options = Check.NotNull(options, nameof(options));
            _logger = logger;
            // Runs before the mutex and watcher are created, so an empty path throws from the
            // constructor; EventsStorageFactory catches that and falls back to its dummy storage.
            EnsurePathExist(options.EventsPath, _options.RaiseEvents);

            // The same settings are used both to write and to read files; the converter turns
            // payload objects and key/value arrays into dictionaries.
            var jsonSettings = new JsonSerializerSettings
            {
                Formatting = Formatting.None,
                Converters = new []
                {
                    new DictionaryFromJsonConverter()
                }
            };

            _serializer = JsonSerializer.Create(jsonSettings);
            _random = new Random();
            // The class name is prefixed to the path; for example, the path C:\Temp\rep_events
            // gives the mutex name DirectoryEventsStorageC:Temprep_events after CreateMutex strips
            // the backslashes.
            _mutex = CreateMutex($"{nameof(DirectoryEventsStorage)}{_options.EventsPath}");

            if (_options.RaiseEvents) {
                _watcher = new FileSystemWatcher
                {
                    Filter = "*." + DefaultExtension,
                    Path = _options.EventsPath,
                    NotifyFilter = NotifyFilters.LastWrite
                };

                // The handler is attached before EnableRaisingEvents is set, so it is in place
                // when the first change arrives.
                _watcher.Changed += HandleWatcherFileChanged;
                _watcher.EnableRaisingEvents = true;
            }

        }

        #endregion
        #region Event members

        /// <summary>
        /// Occurs when a brand new event is created.
        /// </summary>
        public event EventHandler<EventCreatedEventArgs>? EventCreated;

        #endregion
        #region Methods

        [SuppressMessage("ReSharper", "ArgumentsStyleNamedExpression", Justification = "Having parameter name here makes code more readable.")]
        private static void EnsurePathExist(string path, bool riseEvents)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentException("Please specify valid directory path", nameof(path));
            }

            // The folder is created only when watching is on; with the factory's options, which
            // turn watching off, the folder must already exist for Push to write.
            if (riseEvents && !Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        private Mutex CreateMutex(string name)
        {
            try
            {
                // The name is cut before backslashes are removed, so the final name can be shorter
                // than 260 characters.
                if (name.Length > 260)
                {
                    // the max name length for a kernel object like the mutex is 260 chars
                    // https://msdn.microsoft.com/en-us/library/windows/desktop/ms724211.aspx
                    name = name.Substring(0, 260);
                }

                // In a mutex name a backslash separates a namespace prefix, so backslashes from
                // the path are dropped.
                name = name.Replace("\\", string.Empty);
                
                // Not owned at creation; each operation takes the mutex with WaitOne and releases
                // it in finally.
                return new Mutex(false, name);
            }
            catch (Exception ex)
            {
                _logger.Log("{0}: Failed to create directory events storage mutex:{1}{2}", nameof(CreateMutex), Environment.NewLine, ex);
                // The fallback mutex has no name, so it only orders calls on this instance.
                return new Mutex();
            }
        }

        #endregion
        #region Implementation of IDirectoryEventsConsumer

        public void ConsumeAll(Action<string, IReadOnlyDictionary<string, object>> consumer)
        {
            Check.NotNull(consumer, nameof(consumer));

            // Held for the whole loop, so pushes and watcher handling wait until every file has
            // been processed.
            _mutex.WaitOne();
            try
            {
                foreach (string file in Directory.EnumerateFiles(_options.EventsPath, $"*.{DefaultExtension}"))
                {
                    try
                    {
                        using (TextReader reader = new StreamReader(file))
                        using (var jsonReader = new JsonTextReader(reader))
                        {
                            // Reads into the nested EventMetadata: the JSON property name maps to
                            // EventName and value maps to Payload.
                            var metadata = _serializer.Deserialize<EventMetadata>(jsonReader);
                            // Events without a name are skipped, but their files are still deleted
                            // below. An event pushed with no payload is handed on with an empty one.
                            if (metadata?.EventName != null)
                            {
                                consumer.Invoke(metadata.EventName, metadata.Payload ?? new Dictionary<string, object>());
                            }
                        }

                        // A file that fails to parse is logged and stays in the folder; later files
                        // are still consumed.
                        File.Delete(file);
                    }
                    catch (Exception ex)
                    {
                        _logger.Log("{0}: Failed to consume event file '{1}' due to exception:{2}{3}", nameof(ConsumeAll), file, Environment.NewLine, ex);
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached when the folder itself cannot be enumerated, for example when it is
                // missing; the mutex is still released.
                _logger.Log("{0}: Failed to consume all events due to exception:{1}{2}", nameof(ConsumeAll), Environment.NewLine, ex);
            }
            finally
            {
                _mutex.ReleaseMutex();
            }
        }

        #endregion
        #region Implementation of IDisposable

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            if (_watcher != null)
            {
                _watcher.Changed -= HandleWatcherFileChanged;
                _watcher.Dispose();
            }

            // Disposed after the watcher because the watcher handler waits on it.
            _mutex.Dispose();
        }

        #endregion
        #region Implementation of IEventsStorage

        /// <summary>
        /// Pushes new event including its payload.
        /// </summary>
        /// <param name="eventName">The name of the event.</param>
        /// <param name="payload">The payload.</param>
        public void Push(string eventName, IReadOnlyDictionary<string, object>? payload)
        {
            // Only a null name is rejected; a null payload is written as it is.
            Check.NotNull(eventName, nameof(eventName));

            var data = new EventMetadata
                       {
                           EventName = eventName,
                           Payload = payload
                       };

            // The name is chosen before the mutex is taken; the lock inside GenerateUniqueName
            // covers only the Random.
            string filePath = GenerateUniqueName();

            _mutex.WaitOne();
            try
            {
                // StreamWriter creates or overwrites the file; when watching is on, this write
                // triggers the watcher's LastWrite notification.
                using (var writer = new StreamWriter(filePath))
                {
                    _serializer.Serialize(writer, data);
                    _logger.Log("Serialized event " + eventName + " to file " + filePath);
                }
            }
            catch (Exception ex)
            {
                // A failed write is logged and not thrown, so the event is lost without the caller
                // knowing.
                _logger.Log("{0}: Failed to push event '{1}' due to exception:{2}{3}", nameof(Push), eventName, Environment.NewLine, ex);
            }
            finally
            {
                _mutex.ReleaseMutex();
            }
        }

        #endregion
        #region Event handling

        private string GenerateUniqueName()
        {
            lock (_random)
            {
                string path;
                do
                {
                    // Next() gives 0 to 2147483646 and D10 pads the number to ten digits; for
                    // example, 42 becomes 0000000042.
                    string name = _random.Next().ToString("D10", CultureInfo.InvariantCulture);
                    // ChangeExtension appends .evt, and the loop draws again while a file of that
                    // name exists.
                    path = Path.ChangeExtension(Path.Combine(_options.EventsPath, name), DefaultExtension);
                }
                while (File.Exists(path));

                return path;
            }
        }

        private void HandleWatcherFileChanged(object sender, FileSystemEventArgs e)
        {
            // Blocks while Push holds the mutex, so the file is read only after its writer has
            // been closed.
            _mutex.WaitOne();

            EventCreatedEventArgs? eventArgs = null;
            try
            {
                using (TextReader reader = new StreamReader(e.FullPath))
                using (var jsonReader = new JsonTextReader(reader))
                {
                    var metadata = _serializer.Deserialize<EventMetadata>(jsonReader);
                    // Unlike ConsumeAll, an event with a null payload raises nothing here,
                    // although its file is still deleted.
                    if (metadata?.EventName != null && metadata.Payload != null)
                    {
                        eventArgs = new EventCreatedEventArgs(metadata.EventName, metadata.Payload);
                    }
                }

                _logger.Log("Deleting file " + e.FullPath);
                // Deleting the file stops ConsumeAll from handing the same event on a second time.
                File.Delete(e.FullPath);
            }
            catch (Exception ex)
            {
                _logger.Log("{0}: Failed to handle watcher file changed event:{1}{2}", nameof(HandleWatcherFileChanged), Environment.NewLine, ex);
                // On failure the file stays in the folder and no event is raised; finally still
                // releases the mutex.
                return;
            }
            finally
            {
                _mutex.ReleaseMutex();
            }

            // The event is raised after the mutex is released, so subscribers run without holding
            // it.
            if (eventArgs != null)
            {
                EventCreated?.Invoke(this, eventArgs);
            }
        }

        #endregion
        #region Nested types

        /// <summary>
        /// Matches the JSON written to each event file: an object with the properties name and
        /// value.
        /// </summary>
        [DataContract]
        private class EventMetadata
        {
            [DataMember(Name = "name")]
            internal string EventName { get; set; }

            [DataMember(Name = "value")]
            internal IReadOnlyDictionary<string, object?> Payload { get; set; }
        }

        #endregion
    }
}
