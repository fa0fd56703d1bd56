using System;

namespace Calvotor.Sdk.Setup.Actions.Interop
{
    /// <summary>
    /// The native LPTHREAD_START_ROUTINE: WSC calls it on a thread of its own; the result is the
    /// thread's exit code.
    /// </summary>
    public delegate int ThreadStartRoutine(IntPtr parameter);
}
