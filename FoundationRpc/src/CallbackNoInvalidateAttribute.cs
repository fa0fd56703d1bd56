using System;

namespace Foundation.Rpc
{
    /// <summary>
    /// Marks a callback that is only pushed when something happens: subscribing to it does not ask
    /// the service to send its current state.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class CallbackNoInvalidateAttribute : Attribute
    {
    }
}
