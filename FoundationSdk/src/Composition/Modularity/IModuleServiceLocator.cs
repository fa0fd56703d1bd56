/*
 * Try-pattern service lookup that reports success as a bool and hands the service back through an
 * out parameter.
 */
namespace Foundation.Sdk.Composition.Modularity
{
    public interface IModuleServiceLocator
    {
        bool TryGetService<TService>(out TService service) where TService : class;
    }
}
