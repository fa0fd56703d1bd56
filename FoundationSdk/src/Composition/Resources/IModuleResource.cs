/*
 * Keyed tree of module resources where each node can add, remove and look up child resources, plus
 * a factory that creates empty nodes.
 */
namespace Foundation.Sdk.Composition.Resources
{
    public interface IModuleResource
    {
        bool Add(string key, IModuleResource resource);
        bool Remove(string key);
        bool TryGetResource(string key, out IModuleResource resource);
    }

    public interface IModuleResourceFactory
    {
        IModuleResource CreateEmpty();
    }
}
