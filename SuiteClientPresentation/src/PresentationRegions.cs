using Foundation.Sdk.Presentation.ViewModels.Navigation;

namespace Suite.Client.Presentation;

/// <summary>
/// The regions of the client's window: the main window's shell, and the main content, toast and
/// dialog regions inside the shell.
/// </summary>
public static class PresentationRegions
{
    /// <summary>
    /// Region of the main window: the splash screen, the update wall, the debug view or the shell.
    /// </summary>
    public static readonly Region Shell = new(nameof(Shell));

    /// <summary>
    /// Region to display main content inside the shell.
    /// </summary>
    public static readonly Region Main = new(nameof(Main));

    /// <summary>
    /// Region to display toasts over the shell.
    /// </summary>
    public static readonly Region Toast = new(nameof(Toast));

    /// <summary>
    /// Region to display dialogs over the shell.
    /// </summary>
    public static readonly Region Dialog = new(nameof(Dialog));
}
