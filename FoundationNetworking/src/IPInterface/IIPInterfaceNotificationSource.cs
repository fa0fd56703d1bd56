using System;

namespace Foundation.Networking.IPInterface
{
    /// <summary>
    /// Raises the IP interface table's change notifications between Enable and Disable.
    /// </summary>
    public interface IIPInterfaceNotificationSource : IDisposable
    {
        event EventHandler<IPInterfaceRowEventArgs> IPInterfaceChanged;

        void Enable();

        void Disable();
    }
}
