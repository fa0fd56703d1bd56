/*
 * Serializable command pairing an email with a code; both constructor arguments pass through
 * Check.NotNull before the properties are set.
 */
using System.Runtime.Serialization;

using Foundation.Annotations;
using Foundation.Rpc;

namespace Suite.Common.Communication.Commands;

[DataContract]
public sealed class ConfirmEmailCommand(string email, string code) : Command
{
    [DataMember]
    public string Email { get; init; } = Check.NotNull(email);

    [DataMember]
    public string Code { get; init; } = Check.NotNull(code);
}
