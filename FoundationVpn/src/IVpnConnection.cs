using System;
using System.Threading.Tasks;
using Foundation.Common;

namespace Foundation.Vpn
{
    /// <summary>
    /// An established connection; disposing it releases what it holds without a disconnect request.
    /// </summary>
    public interface IVpnConnection : IDisposable
    {
        /// <summary>
        /// Raised when the connection breaks on its own.
        /// </summary>
        event EventHandler<ConnectionBrokenEventArgs> Broken;

        IVpnConnectionInfo Info { get; }

        Task DisconnectAsync(Reason reason);
    }

    public sealed class ConnectionBrokenEventArgs : EventArgs
    {
        public ConnectionBrokenEventArgs(bool unexpected, string message)
        {
            Unexpected = unexpected;
            Message = message;
        }

        /// <summary>
        /// True when the break was not asked for.
        /// </summary>
        public bool Unexpected { get; }

        public string Message { get; }
    }
}
