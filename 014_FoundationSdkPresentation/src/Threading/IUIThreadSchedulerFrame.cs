using System;

namespace Foundation.Sdk.Presentation.Threading
{
    /// <summary>
    /// A nested processing loop on the UI thread: Push blocks until Dispose ends the frame.
    /// </summary>
    public interface IUIThreadSchedulerFrame : IDisposable
    {
        void Push();
    }
}
