using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Foundation.Rpc
{
    /// <summary>
    /// Base of the structured details a failed command or query carries back to the client inside
    /// a <see cref="GenericOperationFault"/>.
    /// </summary>
    [DataContract]
    [KnownType(nameof(GetKnownTypes))]
    public abstract class Fault
    {
        private static IEnumerable<Type> GetKnownTypes()
        {
            return KnownTypesHelper.GetKnownTypes();
        }
    }
}
