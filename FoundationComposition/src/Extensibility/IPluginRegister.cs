using System;

namespace Foundation.Composition.Extensibility
{
    /// <summary>Adds plugins to the catalog of <typeparamref name="T"/>.</summary>
    public interface IPluginRegister<in T>
    {
        /// <summary>The plugin stays in the catalog until the returned registration is disposed.</summary>
        IDisposable Register(T plugin);
    }
}
