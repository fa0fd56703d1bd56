/*
 * Empty data contract command marked Elevated; the type alone carries the request.
 */
using System.Runtime.Serialization;
using Foundation.Rpc;
using Suite.Common.Communication;

namespace Suite.Common.Av.Communication.Commands;

[DataContract]
[Elevated]
public sealed class QuarantineIgnoreAllCommand : Command
{
}
