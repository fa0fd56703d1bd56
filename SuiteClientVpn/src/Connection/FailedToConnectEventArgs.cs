/*
 * Carries a connection failure and the Reason of the failed attempt to FailedToConnect handlers.
 * Both are fixed at construction, and the reason must not be null.
 */
using System;
using Foundation.Annotations;
using Foundation.Common;

namespace Suite.Client.Vpn.Connection
{
    public sealed class FailedToConnectEventArgs : EventArgs
    {
        private readonly ConnectionFailure _failure;
        private readonly Reason _reason;

        public FailedToConnectEventArgs(ConnectionFailure failure, Reason reason)
        {
            Check.NotNull(reason, nameof(reason));
            _failure = failure;
            _reason = reason;
        }

        public ConnectionFailure Failure => _failure;
        public Reason Reason => _reason;
    }
}
