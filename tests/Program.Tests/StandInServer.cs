using System;
using System.Diagnostics;
using System.IO;

namespace Program.Tests
{
    /// <summary>
    /// A stand-in server of the tests' folder, run under Mono until its standard input closes.
    /// </summary>
    internal sealed class StandInServer : IDisposable
    {
        private readonly Process _process;

        /// <summary>
        /// Starts the stand-in and waits for its first line, which it writes once it listens.
        /// </summary>
        public StandInServer(string program, string arguments)
        {
            _process = Process.Start(new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, program) + " " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            });
            _process.StandardOutput.ReadLine();
        }

        public void Dispose()
        {
            _process.StandardInput.Close();
            if (!_process.WaitForExit(10000))
            {
                _process.Kill();
            }

            _process.Dispose();
        }
    }
}
