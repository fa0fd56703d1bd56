/*
 * Empty data contract command with no members; the type alone carries the request.
 */
using System.Runtime.Serialization;
using Foundation.Rpc;

namespace Suite.Common.Av.Communication.Commands;

[DataContract]
public sealed class EnableOnAccessScanCommand : Command
{
}
