using System;
using System.Runtime.Serialization;
using Foundation.Annotations;
using Foundation.Common.Extensions;

namespace Foundation.Sdk.Features;

/// <summary>
/// Represents the unique key for identifying a feature.
/// </summary>
[Serializable]
public readonly struct FeatureKey : IEquatable<FeatureKey>, ISerializable
{
    /// <summary>
    /// The key.
    /// </summary>
    private readonly string _key;

    /// <summary>
    /// Initializes a new instance of the <see cref="FeatureKey"/> struct.
    /// </summary>
    /// <param name="key">The key.</param>
    private FeatureKey(string key)
    {
        // Every key built from a string must be non-empty, so an empty key can only come from
        // deserialization or a default struct value.
        key.NotEmpty(nameof(key));
        _key = key;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="FeatureKey"/> struct.
    /// </summary>
    /// <param name="serializationInfo">The serialization info.</param>
    /// <param name="streamingContext">The streaming context.</param>
    private FeatureKey(SerializationInfo serializationInfo, StreamingContext streamingContext)
        : this()
    {
        // A missing or null stored value becomes an empty string rather than null, so the ordinal
        // Equals and GetHashCode below still have a string to work on.
        _key = serializationInfo.GetString(nameof(_key)) ?? string.Empty;
    }

    /// <summary>
    /// Implicitly converts the specified string to a <see cref="FeatureKey"/>.
    /// </summary>
    /// <param name="key">The key.</param>
    /// <returns>
    /// A <see cref="FeatureKey"/> for the specified key.
    /// </returns>
    public static implicit operator FeatureKey(string key) => ToFeatureKey(key);

    /// <summary>
    /// The equality operator.
    /// </summary>
    /// <param name="left">The left.</param>
    /// <param name="right">The right.</param>
    /// <returns>A value indicating whether the specified feature keys are equal.</returns>
    public static bool operator ==(in FeatureKey left, in FeatureKey right) => left.Equals(right);

    /// <summary>
    /// The inequality operator.
    /// </summary>
    /// <param name="left">The left.</param>
    /// <param name="right">The right.</param>
    /// <returns>A value indicating whether the specified feature keys are not equal.</returns>
    public static bool operator !=(in FeatureKey left, in FeatureKey right) => !left.Equals(right);

    /// <summary>
    /// Converts the specified string to a <see cref="FeatureKey"/>.
    /// </summary>
    /// <param name="key">The key.</param>
    /// <returns>
    /// A <see cref="FeatureKey"/> for the specified key.
    /// </returns>
    public static FeatureKey ToFeatureKey(string key)
        => new(key);

    /// <inheritdoc />
    public bool Equals(FeatureKey other)
        => string.Equals(_key, other._key, StringComparison.Ordinal);

    /// <inheritdoc />
    public override bool Equals(object? obj)
        => obj is FeatureKey other && Equals(other);

    /// <inheritdoc />
    public override int GetHashCode()
        => _key.GetHashCode(StringComparison.Ordinal);

    /// <inheritdoc />
    public override string ToString()
        => _key;

    /// <inheritdoc />
    void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        => info.AddValue(nameof(_key), _key);
}
