/*
 * Provides the default IHydraLogManager by passing the path catalog to HydraLogManagerBase, with
 * no behavior of its own.
 */
using Foundation.ExtProc.Hydra;
using Foundation.Sdk;

namespace Foundation.Vpn.Hydra
{
    /// <summary>
    /// Default implementation of <see cref="IHydraLogManager" />
    /// </summary>
    internal sealed class DefaultHydraLogManager : HydraLogManagerBase
    {
        #region Constructors

        public DefaultHydraLogManager(IPathCatalog pathCatalog) : base(pathCatalog)
        {
        }

        #endregion Constructors
    }
}
