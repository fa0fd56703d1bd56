using System;
using System.IO;

namespace Foundation.Common.Process
{
    /// <summary>
    /// A running process started or found through <see cref="IProcessManager"/>.
    /// </summary>
    public interface IProcess : IDisposable
    {
        int Id { get; }

        int ExitCode { get; }

        bool HasExited { get; }

        /// <summary>
        /// The process's output, when its start redirected it.
        /// </summary>
        StreamReader StandardOutput { get; }

        /// <summary>
        /// The process's error output, when its start redirected it.
        /// </summary>
        StreamReader StandardError { get; }

        void Kill();

        /// <returns>False when the process is still running after <paramref name="milliseconds"/>; -1 waits without end.</returns>
        bool WaitForExit(int milliseconds);
    }
}
