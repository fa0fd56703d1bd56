using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Foundation.Rpc
{
    /// <summary>
    /// Base of every notification the service pushes to its subscribed clients. A record, so
    /// callbacks compare by value.
    /// </summary>
    [DataContract]
    [KnownType(nameof(GetKnownTypes))]
    public abstract record Callback
    {
        private static IEnumerable<Type> GetKnownTypes()
        {
            return KnownTypesHelper.GetKnownTypes();
        }
    }
}
