using System.Runtime.Serialization;

namespace Suite.Service.AuraPlatform.Profile;

/// <summary>
/// <para>
/// Represents the information about the address attached to user profiles.
/// </para>
/// </summary>
[DataContract]
public record ProfileAddress
{
    /// <summary>
    /// <para>Gets the city name for the profile address.</para>
    /// </summary>
    [DataMember(Name = "city")]
    public string? City
    {
        // Every field is nullable because the service may leave out any part of the address;
        // callers must check each one before using it.
        get;
        init;
    }

    /// <summary>
    /// <para>Gets the state name for the profile address.</para>
    /// </summary>
    [DataMember(Name = "state")]
    public string? State
    {
        get;
        init;
    }

    /// <summary>
    /// <para>Gets the zip code for the profile address.</para>
    /// </summary>
    [DataMember(Name = "zip")]
    public string? Zip
    {
        // Kept as a string so leading zeros and non-numeric postal codes survive deserialization.
        get;
        init;
    }

    /// <summary>
    /// <para>Gets the country name for the profile address.</para>
    /// </summary>
    [DataMember(Name = "country")]
    public string? Country
    {
        get;
        init;
    }
}
