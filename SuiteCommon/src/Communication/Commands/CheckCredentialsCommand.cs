/*
 * Carries an email and the password as bytes for a credentials check; both pass through
 * Check.NotNull at construction, and Dispose overwrites the password array with zeros in place.
 */
using System;
using System.Runtime.Serialization;

using Foundation.Annotations;
using Foundation.Rpc;

namespace Suite.Common.Communication.Commands;

[DataContract]
public sealed class CheckCredentialsCommand(string email, byte[] password) : Command, IDisposable
{
    [DataMember]
    public string Email { get; init; } = Check.NotNull(email);

    [DataMember]
    public byte[] Password { get; init; } = Check.NotNull(password);

    public void Dispose()
    {
        // Clears the very array the property holds, so every holder of that reference sees zeros
        // afterwards.
        Array.Clear(Password, 0, Password.Length);
    }
}
