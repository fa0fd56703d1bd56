/*
 * Builds the list of log enumeration properties (directory, search pattern, filter, scope) that
 * drive log gathering. App log directories are paired with app log patterns, and temp directories
 * with MSI log patterns. Shared directories get an empty scope, and per-user directories use their
 * dictionary key as the scope. General enumeration passes app logs through a negative filter,
 * while the diagnostic tool enumeration uses the wrapped filter directly, so the two split app log
 * files between them.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using Foundation.Annotations;
using Foundation.Diagnostics.LogsGatherers.Filters;

namespace Foundation.Diagnostics.LogsGatherers
{
    internal sealed class LogEnumerationProperties : LogEnumerationPropertiesBase,
                                                     IDiagnosticToolEnumerationProperties
    {
        private readonly IDiagnosticsPathCatalog _diagnosticsPathCatalog;
        private readonly ILogFilesSearchPatterns _logFilesSearchPatterns;
        private readonly ILogFilesFilter _diagnosticToolLogFilesFilter;
        private readonly ILogFilesFilter _negativeLogFilesFilter;

        public LogEnumerationProperties(IDiagnosticsPathCatalog                  pathCatalog,
                                        ILogFilesSearchPatterns                  searchPatterns,
                                        IDiagnosticToolLogFilesFilter            diagnosticToolLogFilesFilter)
        {
            _diagnosticsPathCatalog = Check.NotNull(pathCatalog, nameof(pathCatalog));
            _logFilesSearchPatterns = Check.NotNull(searchPatterns, nameof(searchPatterns));
            _diagnosticToolLogFilesFilter = Check.NotNull(diagnosticToolLogFilesFilter, nameof(diagnosticToolLogFilesFilter));
            // Wraps the same injected filter, so for any file list the general and diagnostic tool
            // sets are disjoint.
            _negativeLogFilesFilter = new NLogFilesFilter(diagnosticToolLogFilesFilter);
        }

        /// <inheritdoc />
        public override IEnumerable<LogEnumerationProperty> GetLogEnumerationProperties()
        {
            // MSI temp logs use the default filter and appear only in the general enumeration,
            // never in the diagnostic tool one.
            return Get(_negativeLogFilesFilter)
                   .Concat(GetMsiLogEnumerationProperties(DefaultLogFilesFilter.Instance));
        }

        public IEnumerable<LogEnumerationProperty> GetDiagnosticToolEnumerationProperties()
        {
            return Get(_diagnosticToolLogFilesFilter);
        }

        /// <summary>
        /// For example, two common paths and three app log patterns yield six properties with empty
        /// scope before any per-user ones.
        /// </summary>
        private IEnumerable<LogEnumerationProperty> Get(ILogFilesFilter filter)
        {
            IEnumerable<LogEnumerationProperty> result =
                GetProperties(_diagnosticsPathCatalog.EnumerateCommonAppLogsPaths(), 
                              _logFilesSearchPatterns.AppLogSearchPatterns, 
                              filter,
                              String.Empty);

            // The per-user catalog is iterated here when the method is called, but each
            // GetProperties sequence is built lazily.
            foreach (KeyValuePair<string, IEnumerable<string>> allUsersPathPair in _diagnosticsPathCatalog.EnumerateAllUsersAppLogsPaths())
            {
                // Each user's key becomes the scope of that user's properties.
                result = result.Concat(GetProperties(allUsersPathPair.Value, 
                                                     _logFilesSearchPatterns.AppLogSearchPatterns, 
                                                     filter,
                                                     allUsersPathPair.Key));
            }
            return result;
        }

        private IEnumerable<LogEnumerationProperty> GetMsiLogEnumerationProperties(ILogFilesFilter filter)
        {
            IEnumerable<LogEnumerationProperty> result =
                GetProperties(_diagnosticsPathCatalog.EnumerateCommonTempPaths(), 
                              _logFilesSearchPatterns.MsiLogSearchPatterns, 
                              filter,
                              String.Empty);

            foreach (KeyValuePair<string, IEnumerable<string>> allUsersPathPair in _diagnosticsPathCatalog.EnumerateAllUsersTempPaths())
            {
                // Same scheme as Get, applied to temp paths with MSI patterns.
                result = result.Concat(GetProperties(allUsersPathPair.Value, 
                                                     _logFilesSearchPatterns.MsiLogSearchPatterns, 
                                                     filter,
                                                     allUsersPathPair.Key));
            }

            return result;
        }

        /// <summary>
        /// Inverts the diagnostic tool filter by returning the files it does not select.
        /// </summary>
        private class NLogFilesFilter : ILogFilesFilter
        {
            private readonly IDiagnosticToolLogFilesFilter _diagnosticToolLogFilesFilter;

            public NLogFilesFilter(IDiagnosticToolLogFilesFilter diagnosticToolLogFilesFilter)
            {
                _diagnosticToolLogFilesFilter = diagnosticToolLogFilesFilter;
            }

            public IEnumerable<IFileInfo> FilterResults(IEnumerable<IFileInfo> files)
            {
                // Enumerates files twice, once here and once inside the wrapped filter. Except
                // also drops duplicate entries from the result.
                return files.Except(_diagnosticToolLogFilesFilter.FilterResults(files));
            }
        }
    }
}
