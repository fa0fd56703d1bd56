using System;
using System.Runtime.InteropServices;

namespace Foundation.Common.Process
{
    /// <summary>
    /// Calls that reach the interactive user's session from a service.
    /// </summary>
    internal static class UserSessionNativeMethods
    {
        /// <summary>
        /// Returned when no session is attached to the console, for instance while sessions are
        /// switching.
        /// </summary>
        public const uint INVALID_SESSION_ID = 0xFFFFFFFF;
        public const uint TOKEN_ALL_ACCESS = 0xF01FF;
        /// <summary>
        /// Passed as int where the native calls take an impersonation level enum and a token type
        /// enum.
        /// </summary>
        public const int SecurityImpersonation = 2;
        public const int TokenPrimary = 1;
        public const uint CREATE_UNICODE_ENVIRONMENT = 0x00000400;
        public const uint CREATE_NEW_CONSOLE = 0x00000010;

        [DllImport("kernel32.dll")]
        public static extern uint WTSGetActiveConsoleSessionId();

        /// <summary>
        /// WTSQueryUserToken succeeds only for callers running as LocalSystem, which is why these
        /// calls serve services.
        /// </summary>
        [DllImport("wtsapi32.dll", SetLastError = true)]
        public static extern bool WTSQueryUserToken(uint sessionId, out IntPtr token);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool DuplicateTokenEx(IntPtr existingToken, uint desiredAccess, IntPtr tokenAttributes, int impersonationLevel, int tokenType, out IntPtr newToken);

        [DllImport("userenv.dll", SetLastError = true)]
        public static extern bool CreateEnvironmentBlock(out IntPtr environment, IntPtr token, bool inherit);

        [DllImport("userenv.dll", SetLastError = true)]
        public static extern bool DestroyEnvironmentBlock(IntPtr environment);

        /// <summary>
        /// The Unicode call may write into the command line, so it is passed as a writable
        /// StringBuilder and not as a string.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool CreateProcessAsUser(IntPtr token, string? applicationName, System.Text.StringBuilder commandLine, IntPtr processAttributes, IntPtr threadAttributes, bool inheritHandles, uint creationFlags, IntPtr environment, string? currentDirectory, ref STARTUPINFO startupInfo, out PROCESS_INFORMATION processInformation);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool CloseHandle(IntPtr handle);

        /// <summary>
        /// Unicode marshalling makes the string fields wide strings, matching the Unicode
        /// CreateProcessAsUser. Field order and sizes follow the native struct.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct STARTUPINFO
        {
            public int cb;
            public string? lpReserved;
            public string? lpDesktop;
            public string? lpTitle;
            public int dwX;
            public int dwY;
            public int dwXSize;
            public int dwYSize;
            public int dwXCountChars;
            public int dwYCountChars;
            public int dwFillAttribute;
            public int dwFlags;
            public short wShowWindow;
            public short cbReserved2;
            public IntPtr lpReserved2;
            public IntPtr hStdInput;
            public IntPtr hStdOutput;
            public IntPtr hStdError;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct PROCESS_INFORMATION
        {
            /// <summary>
            /// The call opens both handles, and the caller must close them.
            /// </summary>
            public IntPtr hProcess;
            public IntPtr hThread;
            public int dwProcessId;
            public int dwThreadId;
        }

        /// <summary>
        /// The primary token of the user logged on at the console.
        /// </summary>
        /// <exception cref="System.ComponentModel.Win32Exception">No user is logged on, or the caller may not take the token.</exception>
        public static IntPtr GetActiveUserToken()
        {
            // This is the console session, which need not be the session of every logged-on user.
            var sessionId = WTSGetActiveConsoleSessionId();
            if (sessionId == INVALID_SESSION_ID)
            {
                // Thrown as a Win32Exception like the failures below, so callers handle one
                // exception type.
                throw new System.ComponentModel.Win32Exception(1008, "No user session is active.");
            }

            if (!WTSQueryUserToken(sessionId, out var token))
            {
                throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
            }

            // The caller owns the token and must close it with CloseHandle.
            return token;
        }
    }
}
