using System;

namespace Foundation.Common.Power
{
    /// <summary>
    /// Keeps the system from sleeping while work runs.
    /// </summary>
    public interface IThreadExecutionState
    {
        /// <summary>
        /// The system stays awake until every result of this call is disposed.
        /// </summary>
        IDisposable RequireSystem();
    }
}
