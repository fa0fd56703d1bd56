namespace Calvotor.Abstractions.Whitelist;

/// <summary>
/// Sets how a whitelist pattern is matched against a path: by its start, its end or the whole
/// value.
/// </summary>
public enum WhitelistItemType
{
    Prefix,

    Suffix,

    Exact
}
