/*
 * Scans the concrete component's assembly for non-abstract IViewModel classes whose names end with
 * a fixed suffix. Each class is registered as transient under its specific contracts unless it is
 * marked NonComposable. Each contract is also mapped to its class in a DataRegistry that is
 * appended to the IDataTemplateRegistry collection. OnRegister runs last so derived components can
 * add further registrations.
 */
using Foundation.Composition;
using System;
using SG9KiyIbtdgGDf12qr;
using System.Linq;
using System.Reflection;
using j3AmrhgkCleVTGdEwA;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Annotations;

namespace Foundation.Sdk.Presentation.Composition
{
    public abstract class ViewModelsComponent : ICompositionComponent
    {
        protected ViewModelsComponent()
        {
            TKW1L3mlUyvXmg29jA.BNPNLDAHNMNOMPPHMEEEABLHPEBGICJCINPC();
        }

        public void Register(ICompositionRegistrar registrar)
        {

            Check.NotNull(registrar, z2jc63fLkugS1X8Q9N.tE1kD1vbB(-1276267028 ^ -1276267518));

            var dataRegistry = new DataRegistry();
            // The registry instance is appended before the loop below fills it, and Map throws if
            // two scanned view models share a contract.
            registrar.AppendToSingletonCollection<IDataTemplateRegistry>(dataRegistry, true, true);

            // GetType() returns the derived class, so the scan covers the assembly that defines
            // the concrete component rather than this library.
            var viewModelTypes = GetType().Assembly.GetTypes()
                .Where(type => typeof(IViewModel).IsAssignableFrom(type) &&
                    type.Name.EndsWith(z2jc63fLkugS1X8Q9N.tE1kD1vbB(1571094463 ^ 1571092021), StringComparison.Ordinal) &&
                    type.IsClass && !type.IsAbstract);
            foreach (var vmType in viewModelTypes)
            {
                var contracts = ViewModelCompositionRegistrationHelper.GetViewModelContracts(vmType).ToArray();
                if (vmType.GetCustomAttribute<NonComposableAttribute>() == null)
                {
                    registrar.RegisterTransient(contracts, vmType, false);
                }

                foreach (var contract in contracts)
                {
                    dataRegistry.Map(contract, vmType);
                }
            }

            OnRegister(registrar);
        }

        protected virtual void OnRegister(ICompositionRegistrar registrar)
        {
        }
    }
}
