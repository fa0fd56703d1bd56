using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Firewall.Rules;

namespace Foundation.Firewall.NetFilter
{
    /// <summary>
    /// Registers the NetFilter driver service, its loader, and the consumer that puts the
    /// firewall's rules in force in the driver.
    /// </summary>
    public sealed class NetFilterSdkComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            // The loader serves both interfaces, so the service sees the state of the driver it
            // loaded.
            registrar.RegisterSingleton(new[] { typeof(INetFilterLoader), typeof(INetFilterState) }, typeof(NetFilterLoader));

            registrar.AppendToSingletonCollection<IContainerScopeService>(typeof(NetFilterSdkService));
            registrar.RegisterSingleton<INetFilterSdkService, NetFilterSdkService>();

            registrar.AppendToSingletonCollection<IFilteringRuleConsumer, NetFilterSdkRuleConsumer>();
            registrar.AppendToSingletonCollection<IBindingRuleConsumer, NetFilterSdkRuleConsumer>();
        }
    }
}
