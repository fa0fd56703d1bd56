using System;
using Foundation.Annotations;

namespace Foundation.Composition
{
    /// <summary>
    /// A component made from a delegate, for registrations that need no class of their own.
    /// </summary>
    public sealed class CompositionComponent : ICompositionComponent
    {
        private readonly Action<ICompositionRegistrar> _register;

        private CompositionComponent(Action<ICompositionRegistrar> register)
        {
            _register = register;
        }

        public static ICompositionComponent Create(Action<ICompositionRegistrar> register)
        {
            return new CompositionComponent(Check.NotNull(register, nameof(register)));
        }

        public void Register(ICompositionRegistrar registrar)
        {
            _register(Check.NotNull(registrar, nameof(registrar)));
        }
    }
}
