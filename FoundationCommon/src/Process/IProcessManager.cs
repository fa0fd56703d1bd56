using System.Diagnostics;

namespace Foundation.Common.Process
{
    /// <summary>
    /// Starts and finds processes.
    /// </summary>
    public interface IProcessManager
    {
        /// <returns>Null when no new process was started (for instance, an existing one was reused by the shell).</returns>
        IProcess? Start(ProcessStartInfo startInfo);

        /// <param name="caller">Who asks, for the log.</param>
        /// <exception cref="System.ArgumentException">No process has that id.</exception>
        IProcess GetProcessById(int processId, string caller);
    }
}
