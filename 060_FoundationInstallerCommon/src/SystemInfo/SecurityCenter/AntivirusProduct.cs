namespace Foundation.Installer.Common.SystemInfo.SecurityCenter;

/// <summary>
/// The default empty strings keep Name and RemediationPath non-null when they are not set.
/// </summary>
public sealed record AntivirusProduct
{
    public Guid Id { get; init; }

    public string Name { get; init; } = string.Empty;

    public string RemediationPath { get; init; } = string.Empty;

    public bool IsTurnedOn { get; init; }
}
