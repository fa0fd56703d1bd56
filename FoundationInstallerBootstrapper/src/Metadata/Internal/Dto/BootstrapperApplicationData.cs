/*
 * Root DTO that XmlSerializer fills from the bundle data document; every part starts non-null, so
 * an empty or failed load still yields usable empty values.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Foundation.Installer.Bootstrapper.Metadata.Internal.Dto;

[XmlRoot(ElementName = "BootstrapperApplicationData", Namespace = "http://schemas.microsoft.com/wix/2010/BootstrapperApplicationData")]
public sealed class BootstrapperApplicationData
{
    [XmlElement("WixBundleProperties")]
    public BundleProperties BundleProperties { get; init; } = new();

    /// <summary>
    /// XmlElement on a list maps each repeated element directly under the root, with no wrapping
    /// element.
    /// </summary>
    [XmlElement("WixPackageProperties")]
    public List<PackageInfo> PackagesInternal { get; init; } = new();

    [XmlElement("WixPackageFeatureInfo")]
    public List<FeatureInfo> PackageFeaturesInternal { get; init; } = new();

    public IReadOnlyList<PackageInfo> Packages => PackagesInternal;
    public IReadOnlyList<FeatureInfo> PackageFeatures => PackageFeaturesInternal;
}
