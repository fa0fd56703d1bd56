/*
 * Carries the reason a trigger asks for a session refresh, either an expiration check or an
 * unauthorized response, and fixes it at construction.
 */
using System;

namespace Suite.Service.Account.Auth
{
    public sealed class RefreshAuthSessionTriggerEventArgs : EventArgs
    {
        private readonly RefreshAuthSessionTriggerReason reason;
        
        public RefreshAuthSessionTriggerReason Reason => reason;

        public RefreshAuthSessionTriggerEventArgs(RefreshAuthSessionTriggerReason reason)
        {
            this.reason = reason;
        }
    }
}
