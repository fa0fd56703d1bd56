using System;
using System.Runtime.InteropServices;
using System.Text;
using Foundation.Annotations;

namespace Foundation.Common.Shell
{
    /// <summary>
    /// The programs the shell opens files with.
    /// </summary>
    public static class FileAssociations
    {
        /// <summary>
        /// These are the native ASSOCF, ASSOCSTR and HRESULT values, and must keep those numbers.
        /// </summary>
        private const int ASSOCF_NONE = 0;
        private const int ASSOCSTR_COMMAND = 1;
        private const int S_OK = 0;

        /// <summary>
        /// The open command registered for the extension, split into its executable and its argument
        /// template (which holds placeholders such as %1).
        /// </summary>
        public static bool TryQueryAssociationHandler(string extension, out string executable, out string arguments, out string commandString)
        {
            Check.NotEmpty(extension, nameof(extension));

            executable = string.Empty;
            arguments = string.Empty;
            commandString = string.Empty;
            try
            {
                uint size = 0;
                // With no buffer, the call only reports the needed length in characters,
                // terminator included. Its return code is not checked here. A length of 0 means no
                // open command.
                AssocQueryString(ASSOCF_NONE, ASSOCSTR_COMMAND, extension, "open", null, ref size);
                if (size == 0)
                {
                    return false;
                }

                // The capacity is in characters, matching the length just reported.
                var buffer = new StringBuilder((int)size);
                // Any result other than S_OK, including a length that changed between the two
                // calls, gives false.
                if (AssocQueryString(ASSOCF_NONE, ASSOCSTR_COMMAND, extension, "open", buffer, ref size) != S_OK)
                {
                    return false;
                }

                commandString = buffer.ToString();
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                // Without shlwapi (for example, Mono off Windows) there is no association, and
                // false is returned instead of an exception.
                return false;
            }

            (executable, arguments) = SplitCommand(commandString);
            // commandString keeps the full command even when no executable could be split off.
            return executable.Length > 0;
        }

        private static (string Executable, string Arguments) SplitCommand(string command)
        {
            // A quoted first token ends at the next quote, so "C:\Program Files\App\app.exe" "%1"
            // gives C:\Program Files\App\app.exe and "%1". Otherwise the split is at the first
            // space: notepad.exe %1 gives notepad.exe and %1.
            command = command.Trim();
            if (command.StartsWith("\"", StringComparison.Ordinal))
            {
                var end = command.IndexOf('"', 1);
                // With no closing quote, the whole command without quotes is the executable and
                // the arguments are empty.
                return end < 0
                    ? (command.Trim('"'), string.Empty)
                    : (command.Substring(1, end - 1), command.Substring(end + 1).Trim());
            }

            var space = command.IndexOf(' ');
            return space < 0 ? (command, string.Empty) : (command.Substring(0, space), command.Substring(space + 1).Trim());
        }

        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        private static extern int AssocQueryString(int flags, int str, string assoc, string? extra, StringBuilder? output, ref uint outputSize);
    }
}
