using System;

namespace Foundation.Common.Power
{
    /// <summary>
    /// Keeps the system awake from its creation until it is disposed.
    /// </summary>
    public interface IPreventSleepTask : IDisposable
    {
    }
}
