/*
 * Elevated command with no data that clears the whole whitelist.
 */
using System.Runtime.Serialization;
using Foundation.Rpc;
using Suite.Common.Av;
using Suite.Common.Communication;

namespace Suite.Common.Av.Communication.Commands;

[DataContract]
[Elevated]
public sealed class WhitelistRemoveAllCommand : Command
{
}
