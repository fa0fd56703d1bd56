/*
 * Empty serializable command; no data travels beyond its type.
 */
using System.Runtime.Serialization;

using Foundation.Rpc;

namespace Suite.Common.Communication.Commands;

[DataContract]
public sealed class SignOutCommand : Command;
