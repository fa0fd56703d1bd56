/*
 * Empty serializable command; nothing travels with it except its type.
 */
using System.Runtime.Serialization;

using Foundation.Rpc;

namespace Suite.Common.Communication.Commands;

[DataContract]
public sealed class InstallApplicationUpdateCommand : Command;
