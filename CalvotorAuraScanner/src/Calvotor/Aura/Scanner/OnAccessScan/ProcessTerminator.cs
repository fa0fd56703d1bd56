/*
 * Kills a process by id while letting only one call per id run at a time. A concurrent dictionary
 * serves as the set of ids now in progress, and a second call for the same id returns false at
 * once. Otherwise the process is looked up through the process manager, killed and disposed.
 * Expected failures are logged, and any other exception is logged and reported. The id is always
 * released afterwards, so a later call can try again. The result is true only when Kill returned
 * without throwing.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using Microsoft.Extensions.Logging;
using Foundation.Annotations;
using Foundation.Common.Diagnostics;
using Foundation.Common.Process;

namespace Calvotor.Aura.Scanner.OnAccessScan
{
    internal class ProcessTerminator : IProcessTerminator
    {
        private readonly ILogger _logger;
        private readonly IProcessManager _processManager;
        /// <summary>
        /// Used as a set of ids: values are always null and only the keys matter.
        /// </summary>
        private readonly ConcurrentDictionary<int, object?> _processesProcessingDictionary = new ConcurrentDictionary<int, object?>();

        public ProcessTerminator(ILogger<ProcessTerminator> logger, IProcessManager processManager)
        {
            Check.NotNull(logger, nameof(logger));
            Check.NotNull(processManager, nameof(processManager));

            _logger = logger;
            _processManager = processManager;
        }

        public bool TerminateProcess(int processId)
        {
            // TryAdd fails while another call for the same id is still inside the try block; this
            // call returns false and does not wait for it.
            if (!_processesProcessingDictionary.TryAdd(processId, null))
            {
                return false;
            }

            try
            {
                IProcess? process = null;
                try
                {
                    try
                    {
                        process = _processManager.GetProcessById(processId, nameof(ProcessTerminator));
                    }
                    catch (ArgumentException)
                    {
                        _logger.LogError("Process {ProcessId} was not found.", processId);
                    }

                    if (process is not null)
                    {
                        try
                        {
                            _logger.LogInformation("Terminating process {ProcessId}.", processId);
                            process.Kill();
                            _logger.LogInformation("Process {ProcessId} was terminated successfully.", processId);
                            return true;
                        }
                        catch (Exception ex) when (ex is Win32Exception or NotSupportedException or InvalidOperationException)
                        {
                            _logger.LogError(ex, "Cannot terminate process {ProcessId}.", processId);
                        }
                    }
                }
                finally
                {
                    // Runs before the return of true as well, so the handle is released on every
                    // path.
                    process?.Dispose();
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Process {ProcessId} termination failed with an unexpected exception.", processId);
                ExceptionPolicy.ReportException(e);
            }
            finally
            {
                // Runs after every outcome, including success and unexpected exceptions, so the id
                // never stays blocked.
                _processesProcessingDictionary.TryRemove(processId, out _);
            }

            return false;
        }
    }
}
