/*
 * Finds which running processes hold a file open, using one Windows Restart Manager session per
 * file, and extends this to every file under a folder. GetWhoIsLockingFolder walks the tree
 * breadth-first and calls GetWhoIsLockingFile for each regular file. It keeps only files with at
 * least one locker and records per-path failures in a separate error list rather than stopping.
 * The returned Process objects are disposable and belong to the caller.
 */
using Calvotor.Sdk.Setup.Actions.Interop;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace Calvotor.Sdk.Setup.Actions.IO
{
    internal class RestartManager : IRestartManager
    {
        public ICollection<System.Diagnostics.Process> GetWhoIsLockingFile(string file)
        {
            if (!File.Exists(file))
            {
                throw new InvalidOperationException("File does not exist " + file);
            }

            // Each call opens its own session under a fresh random key, and the finally block ends
            // that session whatever happens after it starts.
            var key = Guid.NewGuid().ToString();
            var processes = new List<System.Diagnostics.Process>();

            var hr = NativeMethods.RmStartSession(out var sessionId, 0, key);
            if (hr != (int)HRESULTS.S_OK)
            {
                throw new InvalidOperationException("Could not start RestartManager session.");
            }

            try
            {
                uint pnProcInfo = 0;
                var resources = new[] { file };
                hr = NativeMethods.RmRegisterResources(sessionId, (uint)resources.Length, resources, 0, null, 0, null);
                if (hr != (int)HRESULTS.S_OK)
                {
                    throw new InvalidOperationException("Could not register RestartManager resource.");
                }

                // The first call passes no buffer and a capacity of zero only to learn the count:
                // ERROR_MORE_DATA means at least one locker, and S_OK means none, in which case an
                // empty list is returned.
                hr = NativeMethods.RmGetList(sessionId, out var pnProcInfoNeeded, ref pnProcInfo, null, out var rebootReasons);
                if (hr == (int)HRESULTS.ERROR_MORE_DATA)
                {
                    var processInfo = new NativeMethods.RestartManagerProcessInfo[pnProcInfoNeeded];
                    // The second call writes the number of entries actually filled back into
                    // pnProcInfo, which then bounds the loop below.
                    pnProcInfo = pnProcInfoNeeded;

                    // Get the list
                    hr = NativeMethods.RmGetList(
                        sessionId,
                        out pnProcInfoNeeded,
                        ref pnProcInfo,
                        processInfo,
                        out rebootReasons);

                    if (hr != (int)HRESULTS.S_OK)
                    {
                        throw new InvalidOperationException("Could not list processes locking resource.");
                    }

                    for (var index = 0; index < pnProcInfo; index++)
                    {
                        try
                        {
                            // Process ids come from the native list; a process that has exited
                            // meanwhile makes GetProcessById throw ArgumentException and is simply
                            // left out.
                            processes.Add(System.Diagnostics.Process.GetProcessById(processInfo[index].Process.ProcessId));
                        }
                        catch (ArgumentException)
                        {
                            // The process is not running anymore.
                        }
                    }
                }
                else if (hr != (int)HRESULTS.S_OK)
                {
                    throw new InvalidOperationException("Could not list processes locking resource. Failed to get size of result.");
                }
            }
            finally
            {
                NativeMethods.RmEndSession(sessionId);
            }

            return processes;
        }

        public ICollection<(string File, ICollection<System.Diagnostics.Process> Processes)> GetWhoIsLockingFolder(string folder, out ICollection<(string Path, Exception Error)> errors)
        {
            if (!Directory.Exists(folder))
            {
                throw new InvalidOperationException("Directory does not exist " + folder);
            }

            var result = new List<(string File, ICollection<System.Diagnostics.Process> Processes)>();
            // errors is assigned only after the existence check, which throws for a missing
            // folder.
            errors = new List<(string Path, Exception Error)>();
            var queue = new Queue<string>();
            queue.Enqueue(folder);
            try
            {
                while (queue.Count > 0)
                {
                    var path = queue.Dequeue();
                    bool isDirectory;
                    try
                    {
                        // A path that vanished after it was queued is skipped silently, while an
                        // over-long path is kept as an error.
                        var attributes = File.GetAttributes(path);
                        isDirectory = attributes.HasFlag(FileAttributes.Directory);
                    }
                    catch (Exception ex) when (ex is FileNotFoundException or DirectoryNotFoundException)
                    {
                        continue;
                    }
                    catch (PathTooLongException ex)
                    {
                        errors.Add((path, ex));
                        continue;
                    }

                    if (isDirectory)
                    {
                        try
                        {
                            // Directories only add their entries to the queue; a directory removed
                            // between the attribute read and the listing is ignored.
                            foreach (var file in Directory.EnumerateFileSystemEntries(path))
                            {
                                queue.Enqueue(file);
                            }
                        }
                        catch (DirectoryNotFoundException)
                        {
                        }
                    }
                    else
                    {
                        try
                        {
                            var processes = GetWhoIsLockingFile(path);
                            if (processes.Any())
                            {
                                result.Add((path, processes));
                            }
                        }
                        catch (InvalidOperationException ex)
                        {
                            // InvalidOperationException covers a file gone before its own check as
                            // well as any failed Restart Manager step; the walk goes on.
                            errors.Add((path, ex));
                        }
                    }
                }
            }
            catch
            {
                // On an unexpected exception, the processes already gathered are disposed before
                // rethrowing, since the caller never receives them.
                foreach (var tuple in result)
                {
                    foreach (var process in tuple.Processes)
                    {
                        process.Dispose();
                    }
                }

                throw;
            }

            return result;
        }
    }
}
