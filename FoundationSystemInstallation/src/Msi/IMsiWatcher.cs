namespace Foundation.SystemInstallation.Msi
{
    using System;

    /// <summary>
    /// Reports whether a product is installed, now and after each change seen.
    /// </summary>
    public interface IMsiWatcher
    {
        /// <summary>
        /// Calls back at once with the current state and again whenever the state is checked
        /// anew; disposing the result ends the subscription.
        /// </summary>
        IDisposable SubscribeInstalled(Guid projectId, Action<bool> callback);
    }
}
