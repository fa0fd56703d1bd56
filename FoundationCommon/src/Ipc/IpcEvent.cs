using System.Threading;
using Foundation.Annotations;

namespace Foundation.Common.Ipc
{
    /// <summary>
    /// Named events a process listens to (<see cref="IpcEventReceiver"/>) and others signal.
    /// </summary>
    public static class IpcEvent
    {
        /// <summary>
        /// Signals the event of the given process; false when that process does not listen to it.
        /// </summary>
        public static bool Set(string processName, string eventName)
        {
            Check.NotEmpty(processName, nameof(processName));
            Check.NotEmpty(eventName, nameof(eventName));

            if (!EventWaitHandle.TryOpenExisting(GetName(processName, eventName), out var handle))
            {
                return false;
            }

            using (handle)
            {
                return handle.Set();
            }
        }

        internal static string GetName(string processName, string eventName) => $"Local\\{processName}.{eventName}";
    }
}
