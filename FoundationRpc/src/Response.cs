using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Foundation.Rpc
{
    /// <summary>
    /// Base of every answer the service returns for a <see cref="Query"/>.
    /// </summary>
    [DataContract]
    [KnownType(nameof(GetKnownTypes))]
    public abstract class Response
    {
        private static IEnumerable<Type> GetKnownTypes()
        {
            return KnownTypesHelper.GetKnownTypes();
        }
    }
}
