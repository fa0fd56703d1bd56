using System;

namespace Foundation.Common.Power
{
    /// <summary>
    /// Tells when the system goes to sleep and wakes up.
    /// </summary>
    public interface IPowerModeEvents
    {
        event EventHandler Suspended;

        event EventHandler Resumed;
    }
}
