/*
 * Data-contract RPC command that carries a single serialized ActionType value, set once at
 * initialization.
 */
using System.Runtime.Serialization;
using Foundation.Rpc;

namespace Calvotor.Common.Communication.Commands
{
    [DataContract]
    public class WscCommand : Command
    {
        [DataMember]
        public ActionType ActionType { get; init; }
    }
}
