/*
 * Exposes one event, ProcessTerminated, carrying ProcessTerminatedEventArgs.
 */
using System;
using Foundation.Common;

namespace Suite.Client.Av
{
    public interface IRansomwareEvents
    {
        event EventHandler<ProcessTerminatedEventArgs> ProcessTerminated;
    }
}
