/*
 * Empty data contract command; the type alone carries the request, and it is marked Elevated.
 */
using System.Runtime.Serialization;
using Foundation.Rpc;
using Suite.Common.Communication;

namespace Suite.Common.Av.Communication.Commands;

[DataContract]
[Elevated]
public sealed class ActivityClearAllCommand : Command
{
}
