/*
 * Serializable command with one flag, RunOnWindowsLaunch, which stays false unless initialized.
 */
using System.Runtime.Serialization;

using Foundation.Rpc;

namespace Suite.Common.Communication.Commands;

[DataContract]
public sealed class UpdateClientSettingsCommand : Command
{
    [DataMember]
    public bool RunOnWindowsLaunch { get; init; }
}
