using System;
using Foundation.Annotations;
using Foundation.Installer.Common.Logging;

namespace Foundation.Installer.Common.Tracking
{
    /// <summary>
    /// Simple events storage factory builder that hides internals mechanics of its construction.
    /// </summary>
    public static class EventsStorageFactory
    {
        #region Constants

        /// <summary>
        /// One shared no-op instance is returned whenever no usable path is given or construction
        /// fails.
        /// </summary>
        private static readonly DummyEventsStorage EmptyEventsStorage = new DummyEventsStorage();

        #endregion
        #region Factory methods

        /// <summary>
        /// Creates an instance of <see cref="IEventsStorage"/> by specified events path.
        /// </summary>
        /// <param name="eventsPath">Events path location.</param>
        /// <param name="logger">Logger instance.</param>
        /// <returns>Build events storage.</returns>
        /// <exception cref="ArgumentNullException">Please specify valid logger instance.</exception>
        public static IEventsStorage Create(string eventsPath, [NotNull] Installer.Common.Logging.ILogger logger)
        {
            if (string.IsNullOrWhiteSpace(eventsPath))
            {
                // A blank path returns the no-op storage before the logger is checked, so a null
                // logger is accepted here.
                return EmptyEventsStorage;
            }

            Check.NotNull(logger, nameof(logger));

            logger.Log("Events path: '{0}'", eventsPath);

            try
            {
                // Watching is off for these options, so the directory is not created and must
                // already exist.
                return new DirectoryEventsStorage(new DirectoryEventsStorageOptions(eventsPath), logger);
            }
            catch (Exception ex)
            {
                // Construction errors are logged and swallowed, so callers always get a usable
                // storage.
                logger.Log("Failed to create events storage at '{0}'{1}{2}", eventsPath, Environment.NewLine, ex);
            }

            return EmptyEventsStorage;
        }

        #endregion
        #region Nested types

        /// <summary>
        /// Constructable options implementation.
        /// </summary>
        /// <seealso cref="IDirectoryEventsStorageOptions" />
        private sealed class DirectoryEventsStorageOptions : IDirectoryEventsStorageOptions
        {
            public DirectoryEventsStorageOptions(string eventsPath)
            {
                EventsPath = eventsPath;
                // Watching is off, so these storages only write files; they never raise
                // EventCreated.
                RaiseEvents = false;
            }

            public string EventsPath { get; }

            public bool RaiseEvents { get; }
        }

        #endregion
    }
}
