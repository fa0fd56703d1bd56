/*
 * Parameterless serializable command; it lacks the Elevated mark its disabling counterpart
 * carries.
 */
using System.Runtime.Serialization;

using Foundation.Rpc;

namespace Suite.Common.Communication.Commands;

[DataContract]
public sealed class EnableApplicationUpdateSettingCommand : Command;
