namespace Foundation.Installer.Bootstrapper.Presentation.Dialogs;

/// <summary>
/// The dialogs the installer itself asks the user with.
/// </summary>
public interface IWellKnownDialogs
{
    /// <summary>
    /// Asks whether to go on with a bundle whose signature does not check out.
    /// </summary>
    bool ShowIntegrityWarningDialog();

    /// <summary>
    /// Asks whether to restart now.
    /// </summary>
    bool ShowRebootRequiredDialog();

    void ShowRebootFailedDialog();
}
