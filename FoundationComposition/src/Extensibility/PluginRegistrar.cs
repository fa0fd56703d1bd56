using System;
using Foundation.Annotations;

namespace Foundation.Composition.Extensibility
{
    /// <summary>
    /// A container scope service that puts <typeparamref name="TImplementation"/>, resolved from
    /// the container, into the catalog of <typeparamref name="TPlugin"/> when the container is
    /// built, and takes it out when the container is disposed.
    /// </summary>
    public sealed class PluginRegistrar<TPlugin, TImplementation> : IContainerScopeService, IDisposable
        where TImplementation : class, TPlugin
    {
        private readonly IPluginRegister<TPlugin> _register;
        private readonly TImplementation _plugin;
        private IDisposable? _registration;

        public PluginRegistrar(IPluginRegister<TPlugin> register, TImplementation plugin)
        {
            _register = Check.NotNull(register, nameof(register));
            _plugin = Check.NotNull(plugin, nameof(plugin));
        }

        public void Initialize()
        {
            _registration ??= _register.Register(_plugin);
        }

        public void Dispose()
        {
            _registration?.Dispose();
            _registration = null;
        }
    }
}
