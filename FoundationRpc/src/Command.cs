using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Foundation.Rpc
{
    /// <summary>
    /// Base of every command a client sends to the service; a command has no reply beyond success
    /// or a fault.
    /// </summary>
    /// <remarks>
    /// Derived commands are data contracts; they cross the channel as this type, so each must be
    /// registered with <see cref="KnownTypesHelper"/> before the first message is sent.
    /// </remarks>
    [DataContract]
    [KnownType(nameof(GetKnownTypes))]
    public abstract class Command
    {
        private static IEnumerable<Type> GetKnownTypes()
        {
            return KnownTypesHelper.GetKnownTypes();
        }
    }
}
