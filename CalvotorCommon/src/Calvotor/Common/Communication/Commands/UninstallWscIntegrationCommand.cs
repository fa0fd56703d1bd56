/*
 * Empty data-contract RPC command whose type alone identifies the request.
 */
using System.Runtime.Serialization;
using Foundation.Rpc;

namespace Calvotor.Common.Communication.Commands
{
    [DataContract]
    public sealed class UninstallWscIntegrationCommand : Command
    {
    }
}
