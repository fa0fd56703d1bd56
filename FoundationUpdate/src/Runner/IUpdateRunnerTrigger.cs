using System;

namespace Foundation.Update.Runner
{
    /// <summary>
    /// Tells when a postponed update may be tried again.
    /// </summary>
    public interface IUpdateRunnerTrigger
    {
        event EventHandler UpdateTriggered;
    }
}
