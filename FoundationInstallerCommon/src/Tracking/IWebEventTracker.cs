using System;
using Foundation.Tracking;

namespace Foundation.Installer.Common.Tracking
{
    /// <summary>
    /// Posts events to the reporting domains.
    /// </summary>
    public interface IWebEventTracker : IEventTracker, IDisposable
    {
    }
}
