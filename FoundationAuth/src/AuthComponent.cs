using Foundation.Annotations;
using Foundation.Composition;

namespace Foundation.Auth
{
    /// <summary>
    /// Registers what every sign-in service shares: token details read as defaults for the
    /// signed-out token.
    /// </summary>
    public sealed class AuthComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            registrar.RegisterSingletonDecorator<IAuthTokenDetailsProvider, InvalidAuthTokenToDefaultDetailsProviderDecorator>();
        }
    }
}
