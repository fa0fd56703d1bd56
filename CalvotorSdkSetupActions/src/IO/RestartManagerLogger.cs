using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using WixSharp;

namespace Calvotor.Sdk.Setup.Actions.IO
{
    using Environment = System.Environment;

    /// <summary>
    /// Writes to the setup log which processes hold a file or folder open; lookup failures are
    /// logged, not rethrown.
    /// </summary>
    internal class RestartManagerLogger : IRestartManagerLogger
    {
        private readonly ILogger _logger;

        private readonly IRestartManager _restartManager;

        public RestartManagerLogger(ILogger logger, IRestartManager restartManager)
        {
            _logger = logger;
            _restartManager = restartManager;
        }

        public void LogWhoIsLockingFile(string file)
        {
            ICollection<System.Diagnostics.Process> processes;
            try
            {
                processes = _restartManager.GetWhoIsLockingFile(file);
            }
            catch (InvalidOperationException e)
            {
                _logger.Log("Failed to get who is locking file: {0}", e.Message);
                return;
            }

            // An empty result returns before the finally block, so only non-empty collections are
            // disposed here.
            if (!processes.Any())
            {
                _logger.Log("File '{0}' is not locked", file);
                return;
            }

            try
            {
                _logger.Log(LockedFileToString(file, processes));
            }
            finally
            {
                processes.ForEach(p => p.Dispose());
            }
        }

        public void LogWhoIsLockingFolder(string folder)
        {
            ICollection<(string, ICollection<System.Diagnostics.Process>)> processes;
            ICollection<(string, Exception)> getWhoIsLockingErrors;
            try
            {
                processes = _restartManager.GetWhoIsLockingFolder(folder, out getWhoIsLockingErrors);
            }
            catch (InvalidOperationException e)
            {
                _logger.Log("Failed to get who is locking folder: {0}", e.Message);
                return;
            }

            // The outer finally reports per-file errors on every path after a successful lookup,
            // including the early "not locked" return.
            try
            {
                if (!processes.Any())
                {
                    // Per-file lookup errors mean "not locked" may be incomplete, so the message
                    // says so.
                    if (getWhoIsLockingErrors.Any())
                    {
                        _logger.Log("Folder '{0}' is not locked, but there are errors", folder);
                    }
                    else
                    {
                        _logger.Log("Folder '{0}' is not locked", folder);
                    }

                    return;
                }

                try
                {
                    // The count is of locked files, not of processes; each file then lists its own
                    // processes.
                    _logger.Log(
                        "Folder '{0}' is locked. Locked {1} files{2}{3}",
                        folder,
                        processes.Count(),
                        Environment.NewLine,
                        string.Join(Environment.NewLine, processes.Select(p => LockedFileToString(p.Item1, p.Item2))));
                }
                finally
                {
                    // Flattens every file's process list so each Process is disposed once per
                    // entry.
                    processes.SelectMany(p => p.Item2).ForEach(p => p.Dispose());
                }
            }
            finally
            {
                if (getWhoIsLockingErrors.Any())
                {
                    _logger.Log("Folder {0} get who is locking errors:{1}{2}", folder, Environment.NewLine, string.Join(Environment.NewLine, getWhoIsLockingErrors.Select(p => $"'{p.Item1}' : {p.Item2}")));
                }
            }
        }

        private static string LockedFileToString(string file, IEnumerable<System.Diagnostics.Process> processes)
        {
            // Invariant culture keeps the process count formatting the same on every machine.
            return string.Format(CultureInfo.InvariantCulture, "File '{0}' is locked by {1} processes:{2}{3}", file, processes.Count(), Environment.NewLine, string.Join(Environment.NewLine, processes.Select(p => $"{p.ProcessName} : {p.Id}")));
        }
    }
}
