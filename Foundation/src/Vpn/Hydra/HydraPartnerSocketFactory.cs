/*
 * Hands out sockets for the networking layer by asking the tunnel provider for protected sockets
 * and returning them to it when they are destroyed. Only ExtProcException failures are logged,
 * with this class name as the code location, and then rethrown; other exception types pass through
 * unlogged. A null socket from the provider is turned into that exception so it gets the same
 * handling.
 */
using System.Net.Sockets;
using Foundation.Common;
using Foundation.Common.Interop;
using Foundation.ExtProc.Hydra;
using NLog;
using UnifiedSDK.Tunnel.Model.Tunnel;

namespace Foundation.Vpn.Hydra
{
    internal class HydraPartnerSocketFactory: Foundation.Networking.Sockets.ISocketFactory
    { 
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        private readonly ITunnelProvider _tunnel;

        internal HydraPartnerSocketFactory(ITunnelProvider tunnel)
        {
            _tunnel = tunnel;
        }

        #region ISocketFactory

        public Socket CreateSocket()
        {
            try
            {
                var socket = _tunnel.CreateProtectedSocket();
                // A null result would otherwise reach callers as a usable socket, so it is turned
                // into an exception that the catch below logs.
                if (socket == null)
                {
                    throw new ExtProcException("CreateProtectedSocket Failed");
                }
                return socket;
            }
            catch (ExtProcException e)
            {
                Logger.Error(e, "{CodeLocation}: CreateSocket Failed.", "HydraPartnerSocketFactory");
                // A bare throw rethrows the same exception with its original stack trace after
                // logging.
                throw;
            }
        }

        public void DestroySocket(Socket socket)
        {
            try
            {
                // No null check is made here, so whatever is passed goes straight to the provider.
                _tunnel.ReleaseProtectedSocket(socket);
            }
            catch (ExtProcException e)
            {
                Logger.Error(e, "{CodeLocation}: DestroySocket Failed.", "HydraPartnerSocketFactory");
                throw;
            }
        }
        #endregion

    }
}
