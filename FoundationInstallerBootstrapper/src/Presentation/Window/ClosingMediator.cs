/*
 * Lets any holder request a close through Close, which notifies Closed subscribers synchronously;
 * with no subscribers nothing happens.
 */
using System;

namespace Foundation.Installer.Bootstrapper.Presentation.Window
{
    internal sealed class ClosingMediator
    {
        public event EventHandler Closed;

        public void Close()
        {
            Closed?.Invoke(this, EventArgs.Empty);
        }
    }
}
