/*
 * Parameterless serializable command, marked Elevated, unlike its enabling counterpart.
 */
using System.Runtime.Serialization;

using Foundation.Rpc;

namespace Suite.Common.Communication.Commands;

[DataContract]
[Elevated]
public sealed class DisableApplicationUpdateSettingCommand : Command;
