using System;
using Foundation.Annotations;

namespace Suite.Common.Av.Communication;
/// <summary>
///     Wrapper around white list data that is transferred using a DTO elements for lists
/// </summary>
[Serializable]
public record WhitelistElement
{
    public WhitelistElement(string location, WhitelistElementType type)
    {
        // An empty or null location is rejected here, so every whitelist entry carries a usable
        // path.
        Location = Check.NotEmpty(location);
        Type = type;
    }

    public string Location { get; }

    public WhitelistElementType Type { get; }
}
