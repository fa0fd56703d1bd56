using Calvotor.Aura.Wsc.Agent;
using Calvotor.Wsc;
using Foundation.Composition;

[assembly: CompositionService(ServiceType = typeof(IWscAgent))]
[assembly: CompositionService(ServiceType = typeof(ICompositionComponent), ImplementationType = typeof(WscAgentComponent), Name = "Calvotor.Aura.Wsc.Agent")]
