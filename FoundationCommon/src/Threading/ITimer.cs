using System;

namespace Foundation.Common.Threading
{
    /// <summary>
    /// A timer created unarmed: Initialize sets its callback, Change arms it the way
    /// <see cref="System.Threading.Timer.Change(TimeSpan, TimeSpan)"/> does.
    /// </summary>
    public interface ITimer : IDisposable
    {
        void Initialize(Action callback);

        void Change(TimeSpan dueTime, TimeSpan period);
    }
}
