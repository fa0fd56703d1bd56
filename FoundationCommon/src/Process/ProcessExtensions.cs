using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Foundation.Annotations;
using Foundation.Common.Interop;
using static Foundation.Common.Process.UserSessionNativeMethods;

namespace Foundation.Common.Process
{
    public static class ProcessExtensions
    {
        /// <summary>
        /// The current process, then its parent, its parent's parent and so on while the system
        /// still lists them; nothing where the system has no process list.
        /// </summary>
        public static IEnumerable<ProcessEntry> EnumerateCurrentProcessTree()
        {
            // One snapshot serves the whole walk, so every parent id is read from the same list.
            var entries = SnapshotProcesses().ToDictionary(e => e.Id);
            var id = System.Diagnostics.Process.GetCurrentProcess().Id;
            // Process ids are reused, so a parent id can lead back to a process already yielded;
            // the set stops the walk at the first repeat.
            var seen = new HashSet<int>();
            // The walk ends at the first parent that is no longer listed. If process 10 has parent
            // 4 and 4 has exited, only 10 is yielded.
            while (entries.TryGetValue(id, out var entry) && seen.Add(id))
            {
                yield return entry;
                id = entry.ParentId;
            }
        }

        /// <summary>
        /// The ref argument is left as it was when the current process is not found.
        /// </summary>
        public static bool TryGetCurrentProcessEntry(ref ProcessEntry entry)
        {
            var id = System.Diagnostics.Process.GetCurrentProcess().Id;
            foreach (var candidate in SnapshotProcesses())
            {
                if (candidate.Id == id)
                {
                    entry = candidate;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Starts the program in the session of the user logged on at the console, as that user;
        /// used by services, which run in their own session.
        /// </summary>
        /// <exception cref="Win32Exception">No user is logged on, or the start failed.</exception>
        public static void StartProcessAsCurrentUser(string path, string? arguments = null)
        {
            // Checked before the token is taken, so a bad path leaves nothing to close.
            Check.NotEmpty(path, nameof(path));

            // The user token, the primary copy and the environment are freed in finally, each only
            // when it was obtained.
            var userToken = GetActiveUserToken();
            var primaryToken = IntPtr.Zero;
            var environment = IntPtr.Zero;
            try
            {
                // CreateProcessAsUser needs a primary token, so the user's token is duplicated as
                // one with full access.
                if (!DuplicateTokenEx(userToken, TOKEN_ALL_ACCESS, IntPtr.Zero, SecurityImpersonation, TokenPrimary, out primaryToken))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                // The environment comes from the user's profile; passing false keeps this
                // process's variables out of it.
                if (!CreateEnvironmentBlock(out environment, primaryToken, false))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                // The path is quoted so spaces in it are not taken as argument breaks; arguments
                // follow as given. C:\Program Files\a.exe with -x gives "C:\Program Files\a.exe"
                // -x. A StringBuilder because the call may write into the command line buffer.
                var commandLine = new StringBuilder("\"" + path + "\"");
                if (!string.IsNullOrEmpty(arguments))
                {
                    commandLine.Append(' ').Append(arguments);
                }

                // cb must hold the struct size. lpDesktop names the interactive desktop, so the
                // window shows to the user.
                var startupInfo = new STARTUPINFO { cb = Marshal.SizeOf(typeof(STARTUPINFO)), lpDesktop = @"winsta0\default" };
                // The block from CreateEnvironmentBlock is Unicode, hence
                // CREATE_UNICODE_ENVIRONMENT. The program's folder is its working directory.
                if (!CreateProcessAsUser(primaryToken, null, commandLine, IntPtr.Zero, IntPtr.Zero, false, CREATE_UNICODE_ENVIRONMENT | CREATE_NEW_CONSOLE, environment, System.IO.Path.GetDirectoryName(path), ref startupInfo, out var processInformation))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                // The process is not waited for; closing both handles right away does not stop it.
                CloseHandle(processInformation.hThread);
                CloseHandle(processInformation.hProcess);
            }
            finally
            {
                if (environment != IntPtr.Zero)
                {
                    DestroyEnvironmentBlock(environment);
                }

                if (primaryToken != IntPtr.Zero)
                {
                    CloseHandle(primaryToken);
                }

                CloseHandle(userToken);
            }
        }

        /// <summary>
        /// Starts the file through the shell (explorer), so it runs as the desktop user without the
        /// caller's elevation.
        /// </summary>
        public static void StartProcessAsCurrentUserExplorer(this string fileName)
        {
            Check.NotEmpty(fileName, nameof(fileName));

            // Only the Process object for explorer is disposed; the opened file keeps running.
            using var explorer = System.Diagnostics.Process.Start("explorer.exe", "\"" + fileName + "\"");
        }

        private static List<ProcessEntry> SnapshotProcesses()
        {
            var result = new List<ProcessEntry>();
            IntPtr snapshot;
            try
            {
                snapshot = ProcessNativeMethods.CreateToolhelp32Snapshot(ProcessNativeMethods.TH32CS_SNAPPROCESS, 0);
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                // Where the library or call is missing, the list is empty, as on other failures.
                return result;
            }

            // Zero and -1 both mean no snapshot was taken.
            if (snapshot == IntPtr.Zero || snapshot == new IntPtr(-1))
            {
                return result;
            }

            try
            {
                // dwSize must be set before Process32FirstW, or the call fails.
                var entry = new ProcessNativeMethods.PROCESSENTRY32W { dwSize = Marshal.SizeOf(typeof(ProcessNativeMethods.PROCESSENTRY32W)) };
                for (var ok = ProcessNativeMethods.Process32FirstW(snapshot, ref entry); ok; ok = ProcessNativeMethods.Process32NextW(snapshot, ref entry))
                {
                    result.Add(new ProcessEntry(entry.th32ProcessID, entry.th32ParentProcessID, entry.szExeFile, entry.cntThreads));
                }
            }
            finally
            {
                ProcessNativeMethods.CloseHandle(snapshot);
            }

            return result;
        }
    }
}
