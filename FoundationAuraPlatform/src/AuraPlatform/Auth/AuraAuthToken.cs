/*
 * Wraps a non-empty auth token string, compares tokens by ordinal string equality, and stores or
 * restores the value through ISerializable under the key Value.
 */
namespace Foundation.AuraPlatform.Auth;
using System;
using System.Runtime.Serialization;
using Annotations;
using Common.Extensions;
using global::Foundation.Auth;

[Serializable]
internal sealed class AuraAuthToken : IAuthToken, ISerializable
{
    public AuraAuthToken(string value) => Value = Check.NotEmpty(value);

    /// <summary>
    /// A null stored value becomes an empty string here; the non-empty check of the public
    /// constructor does not run on this path.
    /// </summary>
    private AuraAuthToken(SerializationInfo serializationInfo, StreamingContext streamingContext) => Value = serializationInfo.GetString(nameof(Value)) ?? string.Empty;

    public string Value { get; init; }
    public override string ToString() => Value;

    public override bool Equals(object? other)
    {
        if (ReferenceEquals(this, other)) return true;
        return other is AuraAuthToken token && Equals(token);
    }

    /// <summary>
    /// Hashes with the same ordinal rule as equality, so equal tokens always hash alike.
    /// </summary>
    public override int GetHashCode() => Value.GetHashCode(StringComparison.Ordinal);

    /// <summary>
    /// Only another AuraAuthToken can be equal; other IAuthToken implementations compare unequal
    /// even with the same string.
    /// </summary>
    public bool Equals(IAuthToken? other)
    {
        if (ReferenceEquals(this, other)) return true;
        return other is AuraAuthToken token && Equals(token);
    }

    private bool Equals(AuraAuthToken other) => string.Equals(Value, other.Value, StringComparison.Ordinal);
    void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context) => info.AddValue(nameof(Value), Value);
}
