using System;

namespace Suite.Service.Account.Auth
{
    /// <summary>
    /// Raises event to request refreshing auth session when need.
    /// </summary>
    internal interface IRefreshAuthSessionTrigger
    {
        /// <summary>
        /// Event, raised when need to refresh auth session.
        /// </summary>
        event EventHandler<RefreshAuthSessionTriggerEventArgs> TriggerRefreshAuthSession;

        /// <summary>
        /// Initializes trigger.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Cleans up resources used by trigger.
        /// </summary>
        void Cleanup();
    }
}
