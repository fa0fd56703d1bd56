using System;

namespace Foundation.Common.Reactive
{
    /// <summary>Releases what has been held back so far; disposing it stops holding back.</summary>
    public interface IFlushable : IDisposable
    {
        void Flush();
    }
}
