/*
 * Registers CommandLineHandlerService as a container-scope service, along with a plugin catalog of
 * ICommandLineHandler, which is the catalog that the service's constructor takes.
 */
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Composition.Extensibility;

namespace Suite.Client.StartupCommands
{
    /// <summary>
    /// The composition component providing commandline registrations.
    /// </summary>
    internal sealed class StartupCommandsComponent : ICompositionComponent
    {
        /// <inheritdoc />
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));
            registrar.AppendContainerScopeService<CommandLineHandlerService>(false);
            registrar.RegisterPluginCatalog<ICommandLineHandler>();
        }
    }
}
