/*
 * Entry point that starts a container builder under a given name.
 */
using Foundation.Composition.Internal;

namespace Foundation.Composition
{
    public interface ICompositor
    {
        ICompositionContainerBuilder Create(string name);
    }
}
