using Foundation.Common.Extensions;
using Foundation.Common.SecurityCenter;

namespace Foundation.Installer.Common.SystemInfo.SecurityCenter;

/// <summary>
/// The default empty strings keep Name and RemediationPath non-null when they are not set.
/// </summary>
public sealed record AntivirusProduct
{
    /// <summary>
    /// The Security Center WMI class of antivirus products.
    /// </summary>
    public const string FilterString = "AntivirusProduct";

    public Guid Id { get; init; }

    public string Name { get; init; } = string.Empty;

    public string RemediationPath { get; init; } = string.Empty;

    public bool IsTurnedOn { get; init; }

    /// <summary>
    /// A Security Center product as an antivirus product; it is turned on when its state has the
    /// ON flag.
    /// </summary>
    public static explicit operator AntivirusProduct(SecurityProduct value) => new AntivirusProduct
    {
        Id = value.InstanceGuid,
        IsTurnedOn = value.ProductState.State.HasFlags(WscSecurityProviderState.WSC_SECURITY_PROVIDER_STATE_ON),
        Name = value.DisplayName,
        RemediationPath = value.PathToSignedReportingExe
    };
}
