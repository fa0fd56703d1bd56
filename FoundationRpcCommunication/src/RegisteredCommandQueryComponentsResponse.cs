/*
 * Serializable response carrying a collection of component name strings, initialized empty and
 * settable only during object initialization.
 */
#region Using Directives

using System.Collections.Generic;
using System.Runtime.Serialization;


#endregion

namespace Foundation.Rpc.Communication
{
    [DataContract]
    public sealed class RegisteredCommandQueryComponentsResponse : Response
    {
        [DataMember]
        public ICollection<string> RegisteredComponents { get; init; }

        public RegisteredCommandQueryComponentsResponse()
        {
            // Empty fixed-size array default: readers get zero items rather than null, and Add
            // throws.
            this.RegisteredComponents = new string[0];
        }
    }
}
