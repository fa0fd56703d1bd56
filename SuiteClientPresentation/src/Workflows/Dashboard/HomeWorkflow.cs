/*
 * Wraps a factory for one workflow type T so it can be offered as a home workflow. Factory returns
 * that factory as an IFactory of IWorkflow, and Type reports typeof(T).
 */
using Foundation.Annotations;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;

namespace Suite.Client.Presentation.Workflows.Dashboard
{
    public class HomeWorkflow<T> : IHomeWorkflow where T : class, IWorkflow
    {
        private readonly IFactory<T> _factory;

        public HomeWorkflow([NotNull] IFactory<T> factory)
        {
            _factory = factory;
        }

        public IFactory<IWorkflow> Factory => _factory;

        public System.Type Type => typeof(T);
    }
}
