using Foundation.Composition;

namespace Foundation.Sdk.Composition.Modularity
{
    /// <summary>
    /// The purpose of this module behavior is to install <see cref="IInitializationRoutines"/> so
    /// that registered "async initialization routines" will be called prior to boostrapping the
    /// application instance.
    /// </summary>
    public sealed class AsyncInitializationModuleBehavior : ModuleBehavior
    {
        /// <summary>
        /// Called when the boostrap phase of Foundation.Sdk is being processed.
        /// </summary>
        public override void OnBootstrap(ICompositionRegistrar registrar, IServiceRegistry parentContainer)
        {
            // Registered during bootstrap so the routines exist before any module registers into
            // them.
            registrar.RegisterSingleton<IInitializationRoutines, InitializationRoutines>(false);
            base.OnBootstrap(registrar, parentContainer);
        }
    }
}
