namespace Foundation.Installer.Bootstrapper.Presentation.Window
{
    internal interface IMainWindowClosingPromptOverride
    {
        /// <summary>
        /// Closing the main window no longer asks the user first.
        /// </summary>
        void DisableClosingPrompt();
    }
}
