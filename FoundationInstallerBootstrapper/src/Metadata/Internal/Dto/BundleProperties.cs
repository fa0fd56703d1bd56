/*
 * Bundle-level attributes of the data document; an absent Guid attribute leaves Guid.Empty and an
 * absent name leaves an empty string.
 */
using System;
using System.Xml.Serialization;

namespace Foundation.Installer.Bootstrapper.Metadata.Internal.Dto;

public sealed class BundleProperties
{
    [XmlAttribute("Id")]
    public Guid Id { get; init; }

    [XmlAttribute("UpgradeCode")]
    public Guid UpgradeCode { get; init; }

    [XmlAttribute("DisplayName")]
    public string DisplayName { get; init; } = string.Empty;
}
