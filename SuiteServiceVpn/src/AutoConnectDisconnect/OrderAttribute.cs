using System;

namespace Suite.Service.Vpn.AutoConnectDisconnect
{
    /// <summary>
    /// Places an auto connect or disconnect trigger among the others; the named slots are the
    /// orders the triggers are exported with.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    internal sealed class OrderAttribute : Attribute
    {
        /// <summary>
        /// The slot of the trigger raised once the service has started.
        /// </summary>
        public const int ApplicationStarted = 1;

        public OrderAttribute(int order)
        {
            Order = order;
        }

        public int Order { get; }
    }
}
