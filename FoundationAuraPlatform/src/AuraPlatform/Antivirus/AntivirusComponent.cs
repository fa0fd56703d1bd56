/*
 * Registers AntivirusApi as the singleton IAntivirusApi, so every consumer shares one instance and
 * its injected dependencies.
 */
using Foundation.Composition;

namespace Foundation.AuraPlatform.Antivirus
{
    /// <summary>
    /// Component for <see cref="IAntivirusApi"/>
    /// </summary>
    public class AntivirusComponent : ICompositionComponent
    {
        /// <inheritdoc />
        public void Register(ICompositionRegistrar registrar)
        {
            registrar.RegisterSingleton<IAntivirusApi, AntivirusApi>();
        }
    }
}
