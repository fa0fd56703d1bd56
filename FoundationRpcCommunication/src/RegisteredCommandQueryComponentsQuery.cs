/*
 * Data-contract query with no members, so only its type carries meaning.
 */
#region Using Directives

using System.Runtime.Serialization;


#endregion

namespace Foundation.Rpc.Communication
{
    [DataContract]
    public sealed class RegisteredCommandQueryComponentsQuery : Query
    {
    }
}
