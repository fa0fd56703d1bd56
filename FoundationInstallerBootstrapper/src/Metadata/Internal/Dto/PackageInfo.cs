/*
 * One package row from the bundle data document; the metadata builder reads only Id, DisplayName
 * and Description, and skips rows whose Id is empty.
 */
using System;
using System.Xml.Serialization;

namespace Foundation.Installer.Bootstrapper.Metadata.Internal.Dto;

public sealed class PackageInfo
{
    [XmlAttribute("ProductCode")]
    public Guid ProductCode { get; set; }

    /// <summary>
    /// Mapped from the Package attribute; this value becomes the PackageIdentity key.
    /// </summary>
    [XmlAttribute("Package")]
    public string Id { get; init; } = string.Empty;

    [XmlAttribute("DisplayName")]
    public string DisplayName { get; init; } = string.Empty;

    [XmlAttribute("Description")]
    public string Description { get; init; } = string.Empty;

    [XmlAttribute("Version")]
    public string Version { get; init; } = string.Empty;

    /// <summary>
    /// Vital, Permanent and Cache are kept as the raw attribute text, not parsed into booleans.
    /// </summary>
    [XmlAttribute("Vital")]
    public string Vital { get; init; } = string.Empty;

    [XmlAttribute("PackageType")]
    public string PackageType { get; init; } = string.Empty;

    [XmlAttribute("Permanent")]
    public string Permanent { get; init; } = string.Empty;

    [XmlAttribute("Cache")]
    public string Cache { get; init; } = string.Empty;
}
