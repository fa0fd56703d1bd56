namespace Calvotor.Abstractions.Whitelist;

/// <summary>
/// Sets how a whitelist pattern is matched against a path: by its start, its end or the whole
/// value.
/// </summary>
public enum WhitelistItemType
{
    Prefix,

    Suffix,

    Exact,

    // The names the engine's and the service's callers use: a folder or path matches by its start,
    // an extension by the end, a file as a whole; a web link is kept apart from paths.
    Path = Prefix,

    Folder = Prefix,

    Extension = Suffix,

    File = Exact,

    Weblink
}
