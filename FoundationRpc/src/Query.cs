using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Foundation.Rpc
{
    /// <summary>
    /// Base of every query a client sends to the service; the service answers a query with a
    /// <see cref="Response"/>.
    /// </summary>
    [DataContract]
    [KnownType(nameof(GetKnownTypes))]
    public abstract class Query
    {
        private static IEnumerable<Type> GetKnownTypes()
        {
            return KnownTypesHelper.GetKnownTypes();
        }
    }
}
