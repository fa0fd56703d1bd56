/*
 * Empty data-contract RPC fault whose type alone signals the error.
 */
using System.Runtime.Serialization;
using Foundation.Rpc;

namespace Calvotor.Common.Communication
{
    [DataContract]
    public sealed class InvalidUninstallWscIntegrationIdentityFault : Fault
    {
    }
}
