/*
 * Empty serializable command whose type alone is the whole message.
 */
using System.Runtime.Serialization;

using Foundation.Rpc;

namespace Suite.Common.Communication.Commands;

[DataContract]
public sealed class HeartbeatCommand : Command;
