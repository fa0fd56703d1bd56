/*
 * Lets a unit of setup add its registrations to a container through a registrar.
 */
using Foundation.Composition.Internal;

namespace Foundation.Composition
{
    public interface ICompositionComponent
    {
        void Register(ICompositionRegistrar registrar);
    }
}
