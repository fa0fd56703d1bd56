/*
 * The default closing handler leaves the CancelEventArgs untouched, so it never cancels the main
 * window's closing.
 */
using System.ComponentModel;

namespace Foundation.Sdk.Presentation.Window
{
    internal sealed class DefaultMainWindowClosingHandler : IMainWindowClosingHandler
    {
        // ---------------------------------------- public methods

        public void HandleClosing(CancelEventArgs cancelEventArgs)
        {
            // do nothing
        }
    }
}
