using Foundation.Sdk.Presentation.ViewModels.Navigation;

namespace Suite.Diagnostics.Presentation;

/// <summary>
/// Presentation Layer Regions
/// </summary>
public static class PresentationRegions
{
    /// <summary>
    /// Region to display main content
    /// </summary>
    public static readonly Region Main = new(nameof(Main));

    /// <summary>
    /// Region to display Dialog
    /// </summary>
    public static readonly Region Dialog = new(nameof(Dialog));
}
