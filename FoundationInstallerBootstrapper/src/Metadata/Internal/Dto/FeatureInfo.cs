/*
 * One feature row from the bundle data document, read by the metadata builder to create a feature
 * and attach it to a package or to a parent feature.
 */
using System.Xml.Serialization;

namespace Foundation.Installer.Bootstrapper.Metadata.Internal.Dto;

public sealed class FeatureInfo
{
    /// <summary>
    /// Non-numeric text in the numeric attributes makes deserialization fail, and the loader then
    /// falls back to empty data.
    /// </summary>
    [XmlAttribute("Size")]
    public int Size { get; init; }

    /// <summary>
    /// An empty Parent marks a top-level feature placed directly under its package.
    /// </summary>
    [XmlAttribute("Parent")]
    public string Parent { get; init; } = string.Empty;

    [XmlAttribute("Package")]
    public string PackageId { get; init; } = string.Empty;

    [XmlAttribute("Feature")]
    public string FeatureId { get; init; } = string.Empty;

    [XmlAttribute("Title")]
    public string Title { get; init; } = string.Empty;

    [XmlAttribute("Level")]
    public int Level { get; init; }

    [XmlAttribute("Display")]
    public int Display { get; init; }

    [XmlAttribute("Attributes")]
    private Attributes Attributes { get; init; }

    [XmlAttribute("Description")]
    public string Description { get; init; } = string.Empty;

    [XmlAttribute("Directory")]
    public string Directory { get; init; } = string.Empty;
}
