/*
 * Serializable callback record carrying a collection of component name strings; the collection
 * starts empty and can be replaced through an init accessor.
 */
#region Using Directives

using System.Collections.Generic;
using System.Runtime.Serialization;


#endregion

namespace Foundation.Rpc.Communication
{
    [DataContract]
    public sealed record RegisteredCommandQueryComponentsChangedCallback : Callback
    {
        [DataMember]
        public ICollection<string> RegisteredComponents { get; init; }

        public RegisteredCommandQueryComponentsChangedCallback()
        {
            // Defaults to an empty array, so the collection is never null and Add on it throws
            // NotSupportedException.
            this.RegisteredComponents = new string[0];
        }
    }
}
