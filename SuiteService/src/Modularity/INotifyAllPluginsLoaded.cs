namespace Suite.Service.Modularity
{
    using System;

    /// <summary>
    /// Provides notification, when composition service finished loading all plugin modules.
    /// </summary>
    public interface INotifyAllPluginsLoaded
    {
        /// <summary>
        /// Occurs when composition service finished loading all plugin modules.
        /// </summary>
        event EventHandler AllPluginsLoaded;
    }
}
