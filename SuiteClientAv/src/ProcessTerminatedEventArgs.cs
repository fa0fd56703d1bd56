using System;

namespace Suite.Client.Av
{
    /// <summary>
    /// Names the executable that ransomware protection terminated, as the service reported it.
    /// </summary>
    public sealed class ProcessTerminatedEventArgs : EventArgs
    {
        public ProcessTerminatedEventArgs(string executablePath)
        {
            ExecutablePath = executablePath;
        }

        public string ExecutablePath { get; }
    }
}
