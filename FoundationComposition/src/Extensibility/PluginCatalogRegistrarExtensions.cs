using Foundation.Annotations;

namespace Foundation.Composition.Extensibility
{
    public static class PluginCatalogRegistrarExtensions
    {
        /// <summary>
        /// Registers one <see cref="PluginCatalog{T}"/> per container, resolved both as
        /// <see cref="IPluginCatalog{T}"/> and as <see cref="IPluginRegister{T}"/>.
        /// </summary>
        public static void RegisterPluginCatalog<T>(this ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            registrar.RegisterSingleton(new[] { typeof(IPluginCatalog<T>), typeof(IPluginRegister<T>) }, typeof(PluginCatalog<T>));
        }
    }
}
