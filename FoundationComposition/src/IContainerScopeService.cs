/*
 * Declares a single parameterless Initialize method for scope-level services.
 */
using Foundation.Composition.Internal;

namespace Foundation.Composition
{
    public interface IContainerScopeService
    {
        void Initialize();
    }
}
