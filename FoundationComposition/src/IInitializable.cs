/*
 * Marks a type that exposes a parameterless Initialize step.
 */
using Foundation.Composition.Internal;

namespace Foundation.Composition
{
    public interface IInitializable
    {
        void Initialize();
    }
}
