/*
 * Same shape as the credentials check: an email and password bytes, both passed through
 * Check.NotNull, with Dispose zeroing the password array in place.
 */
using System;
using System.Runtime.Serialization;

using Foundation.Annotations;
using Foundation.Rpc;

namespace Suite.Common.Communication.Commands;

[DataContract]
public sealed class SignInCommand(string email, byte[] password) : Command, IDisposable
{
    [DataMember]
    public string Email { get; init; } = Check.NotNull(email);

    [DataMember]
    public byte[] Password { get; init; } = Check.NotNull(password);

    public void Dispose()
    {
        Array.Clear(Password, 0, Password.Length);
    }
}
