/*
 * Composition component that passes its own assembly to KnownTypesHelper.RegisterAssembly when
 * registered.
 */
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Rpc;

namespace Calvotor.Common.Communication
{
    [UsedImplicitly(ImplicitUseExportScope.Declared, ImplicitUseTargetFlags.WithMembers)]
    public sealed class RpcRemediationComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            // The registrar is only checked for null and is not otherwise used.
            Check.NotNull(registrar, nameof(registrar));

            KnownTypesHelper.RegisterAssembly(GetType().Assembly);
        }
    }
}
