using Foundation.Composition;

namespace Foundation.Update
{
    /// <summary>
    /// Registers the updater; the application adds its guards, triggers and notificator.
    /// </summary>
    public sealed class UpdateComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            registrar.RegisterSingleton<IUpdater, Updater>();
        }
    }
}
